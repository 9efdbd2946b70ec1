/*
 * Collects customer details for a license order and then saves, mails or uploads the order. The
 * static m_Flds table drives the whole page. OnInitDesignerCode creates a label and a text box for
 * each entry in table order, and OnInitCtrls localizes the labels and fills customer number and
 * name from the loaded license. NewOrder reads the boxes back in the same order. Each button calls
 * _Do, which builds a fresh order, performs one action, and writes a success text or the error
 * message into the result label.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_LicenseData : MyUserControl
    {
        #region Fields
        /// <summary>
        /// The entry order sets both the on-screen order and the tab order; each field type is used
        /// as a key in m_TextBoxes and m_Labels.
        /// </summary>
        private static readonly (LicOrdFldType Type, StrID Text)[] m_Flds = new (LicOrdFldType, StrID)[]
        {
            (LicOrdFldType.CompanyNumber,       StrID.Customer),
            (LicOrdFldType.Company,             StrID.Company),
            (LicOrdFldType.CompanyFamilyName,   StrID.Name),
            (LicOrdFldType.CompanyFirstName,    StrID.FirstName),
            (LicOrdFldType.CompanyPhone,        StrID.Phone),
            (LicOrdFldType.CompanyEMail,        StrID.EMail),
            (LicOrdFldType.CompanyAddr1,        StrID.Address),
            (LicOrdFldType.CompanyAddr2,        StrID.Addr2),
            (LicOrdFldType.CompanyPostalCode,   StrID.PostCode),
            (LicOrdFldType.CompanyPlace,        StrID.Place),
            (LicOrdFldType.CompanyCountry,      StrID.Country),
            (LicOrdFldType.Comment,             StrID.Comment)
        };
        /// <summary>
        /// Keyed by field type so layout, localization and order building all reach the same box
        /// without positional indexes.
        /// </summary>
        private MyDictionary<LicOrdFldType, TextBox> m_TextBoxes = new MyDictionary<LicOrdFldType, TextBox>();
        private MyDictionary<LicOrdFldType, Label> m_Labels = new MyDictionary<LicOrdFldType, Label>();
        private Button m_Btn_Save;
        private Button m_Btn_Mail;
        private Button m_Btn_Upload;
        private Label m_Lbl_Result;
        #endregion

        #region Construction
        public MyCtrl_LicenseData(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            SuspendLayout();
            // y is the top of the next row: each row adds 30 px and the comment row adds 44 more
            // for its taller box, so after the 12 entries y is 16 + 12 * 30 + 44 = 420.
            int y = 16;
            foreach (var Fld in m_Flds)
            {
                Label l = new Label { Location = new Point(16, y), Size = new Size(170, 22), TextAlign = ContentAlignment.MiddleLeft, BackColor = Color.Transparent };
                // TabIndex follows the count of boxes already added, giving 0 to 11 in table
                // order.
                TextBox t = new TextBox { Location = new Point(190, y), Size = new Size(440, 22), TabIndex = m_TextBoxes.Count, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
                if (Fld.Type == LicOrdFldType.Comment)
                {
                    t.Multiline = true;
                    t.Height = 66;
                    y += 44;
                }
                m_Labels.Add(Fld.Type, l);
                m_TextBoxes.Add(Fld.Type, t);
                Controls.Add(l);
                Controls.Add(t);
                y += 30;
            }
            // The buttons sit 10 px below the last row, and their tab indexes 20 to 22 follow
            // after all the text boxes.
            m_Btn_Save   = new Button { Location = new Point(190, y + 10), Size = new Size(140, 30), TabIndex = 20, UseVisualStyleBackColor = true };
            m_Btn_Mail   = new Button { Location = new Point(340, y + 10), Size = new Size(140, 30), TabIndex = 21, UseVisualStyleBackColor = true };
            m_Btn_Upload = new Button { Location = new Point(490, y + 10), Size = new Size(140, 30), TabIndex = 22, UseVisualStyleBackColor = true };
            m_Lbl_Result = new Label { Location = new Point(16, y + 50), Size = new Size(614, 60), BackColor = Color.Transparent, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            m_Btn_Save.Click += (s, e) => _Do(LicOrdAction.Save);
            m_Btn_Mail.Click += (s, e) => _Do(LicOrdAction.Mail);
            m_Btn_Upload.Click += (s, e) => _Do(LicOrdAction.Upload);
            Controls.AddRange(new Control[] { m_Btn_Save, m_Btn_Mail, m_Btn_Upload, m_Lbl_Result });
            Name = "MyCtrl_LicenseData";
            // The height leaves room for the buttons and the result label below the last row: 420
            // + 120 = 540 with the current table.
            Size = new Size(650, y + 120);
            ResumeLayout(false);
        }
        #endregion

        #region Layout
        public override void OnInitCtrls()
        {
            if (p_Strip != null) RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            foreach (var Fld in m_Flds)
            {
                m_Labels[Fld.Type].Text = MyCult.GetStr(Fld.Text);
                m_Labels[Fld.Type].Font = MyAppearance.Font_Label;
                m_Labels[Fld.Type].ForeColor = MyAppearance.Color_TextForeColor;
            }
            m_Btn_Save.Text = MyCult.GetStr_Dots(StrID.Save);
            m_Btn_Mail.Text = MyCult.GetStr(StrID.EMail);
            m_Btn_Upload.Text = MyCult.GetStr(StrID.Order_License);

            MyLicStat Stat = MyLicLoader.Stat;
            // Only customer number and name are prefilled, and only when the loaded license
            // carries customer data; all other boxes start empty.
            if (Stat.License != null && Stat.License.Cust != null)
            {
                m_TextBoxes[LicOrdFldType.CompanyNumber].Text = Stat.License.Cust.CustNumber ?? string.Empty;
                m_TextBoxes[LicOrdFldType.Company].Text = Stat.License.Cust.CustName ?? string.Empty;
            }
        }
        #endregion

        #region Order
        private enum LicOrdAction { Save, Mail, Upload }

        public MyLicOrder NewOrder()
        {
            // The file name is built from the current time; the file itself is written only by the
            // Save action.
            MyLicOrder Order = new MyLicOrder(MyPath.Get(PathItemID.PathLocal_CommonUserData, MyPath.FormatFileName_LicenseOrder(DateTime.Now)));
            MyDictionary<LicOrdFldType, string> Dict = new MyDictionary<LicOrdFldType, string>();
            foreach (var Fld in m_Flds)
            {
                Dict.Add(Fld.Type, m_TextBoxes[Fld.Type].Text);
            }

            MyLicStat Stat = MyLicLoader.Stat;
            // Prefers Stat.License.Lic, falls back to Stat.Install.Lic, and is otherwise null.
            MyLic Lic = Stat.License != null && Stat.License.Lic != null ? Stat.License.Lic : (Stat.Install != null ? Stat.Install.Lic : null);
            Dict.Add(LicOrdFldType.WorksProduct, MyDefines.Name_Prog(MyDefines.m_ProgVariant));
            // Without a license, or when its serial number is empty, the machine name is sent in
            // its place.
            Dict.Add(LicOrdFldType.WorksNumber, Lic != null && !string.IsNullOrEmpty(Lic.SerialNumber) ? Lic.SerialNumber : Environment.MachineName);
            // The license-specific entries are added only when a license exists; without one the
            // order simply lacks those keys.
            if (Lic != null)
            {
                Dict.Add(LicOrdFldType.WorksCode, Lic.Code.ToString());
                Dict.Add(LicOrdFldType.WorksLicType, Lic.LicType.ToString());
                Dict.Add(LicOrdFldType.WorksModuleKeyLink, Lic.KeyLink.ToString());
                Dict.Add(LicOrdFldType.WorksFamilyName, Lic.UserFamilyName ?? string.Empty);
                Dict.Add(LicOrdFldType.WorksFirstName, Lic.UserFirstName ?? string.Empty);
            }
            Order.Populate(Dict);
            return Order;
        }

        private void _Do(LicOrdAction Action)
        {
            // A new order is built on every click, so it carries the box contents at the moment of
            // that click.
            MyLicOrder Order = NewOrder();
            try
            {
                switch (Action)
                {
                    case LicOrdAction.Save:
                        // Creates the target folder first, so saving into a folder that does not
                        // exist yet still works.
                        Directory.CreateDirectory(Path.GetDirectoryName(Order.PathAndFile.LocalPathAndFile));
                        Order.SaveToFile();
                        m_Lbl_Result.Text = Order.PathAndFile.LocalPathAndFile;
                        break;
                    case LicOrdAction.Mail:
                        Order.SendMail(MyCult.GetStr(StrID.Order_License), MailAddr.DrateFen_Info);
                        m_Lbl_Result.Text = MyCult.GetStr_Format("{0}: {1}", StrID.EMail, StrID.OK);
                        break;
                    case LicOrdAction.Upload:
                        Order.UploadFile();
                        m_Lbl_Result.Text = MyCult.GetStr_Format("{0}: {1}", StrID.Order_License, StrID.OK);
                        break;
                }
                // Reached only when the action did not throw, and it resets a red colour left over
                // from an earlier failure.
                m_Lbl_Result.ForeColor = MyAppearance.Color_TextForeColor;
            }
            catch (Exception ex)
            {
                // Errors from the save, mail or upload call are shown in red, with a localized
                // error line followed by the exception message.
                m_Lbl_Result.ForeColor = Color.Firebrick;
                m_Lbl_Result.Text = MyCult.GetStr(StrID.Err_SendData) + "\n" + ex.Message;
            }
        }
        #endregion
    }
}
