/*
 * Edits two program-wide settings stored in DbP_Cluster: whether login is required, and one chosen
 * option per feature entry. OnInitCtrls builds a label and a drop-down row for each key feature
 * and then each cylinder feature, and records every drop-down in m_Dict_Feature under its feature
 * key. OnWriteCtrlData copies the stored values into the radio buttons and drop-downs, and
 * OnReadCtrlData copies them back. The p_ReadCtrlDataLocked flag makes reads do nothing while
 * either of the first two steps is changing the controls.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Article;
using System.Windows.Forms;

namespace KeyMagic.UserControls
{
    public partial class MyCtrl_ProgSett_Options : MyUserControl
    {
        private MyDlgData_ProgSettCommon p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_ProgSettCommon>(); }
        }

        public static int FeatureKeyCtrlCnt
        {
            // A null dictionary gives 0. Otherwise the count is capped by the row limit, so 12
            // entries with a limit of 10 give 10 rows.
            get { return MyArtData.DictKeyFeature == null ? 0 : System.Math.Min(MyArtData.DictKeyFeature.p_Count, MyGridRow_StuGeneral.Max_Feature_Key); }
        }

        public static int FeatureCylCtrlCnt
        {
            get { return MyArtData.DictCylFeature == null ? 0 : System.Math.Min(MyArtData.DictCylFeature.p_Count, MyGridRow_StuGeneral.Max_Feature_Cyl); }
        }

        /// <summary>
        /// Maps each feature key to its drop-down. _WriteFeatureCtrls and _ReadFeatureCtrls walk
        /// this map instead of the panel's controls.
        /// </summary>
        private MyDictionary<string, ComboBox> m_Dict_Feature = new MyDictionary<string, ComboBox>();

        /// <summary>
        /// Adds up to Cnt rows from Dict, in the dictionary's order, starting at Y. Y is passed by
        /// ref so that a second call continues below the rows of the first.
        /// </summary>
        private void _AddFeatureCtrls(MySortedDictionary<string, System.ValueTuple<MyVar, MySortedDictionary<string, MyFeature>>> Dict, int Cnt, ref int Y)
        {
            if (Dict == null) return;
            int n = 0;
            foreach (var Pair in Dict)
            {
                // The post-increment allows exactly Cnt rows. With Cnt 3, entries 0 to 2 are added
                // and the fourth stops the loop; with Cnt 0 nothing is added.
                if (n++ >= Cnt) break;
                MyLabel Label = new MyLabel { Location = new System.Drawing.Point(2, Y), Size = new System.Drawing.Size(250, 22), p_TextPosition = TextPosition.Left_Center, Text = Pair.Value.Item1.Desc };
                ComboBox Box = new ComboBox { Location = new System.Drawing.Point(260, Y), Size = new System.Drawing.Size(300, 22), DropDownStyle = ComboBoxStyle.DropDownList };
                // The first item has a null value and empty text. It stands for "no option
                // chosen": writing falls back to index 0, and reading skips it.
                Box.Items.Add(new MyComboBoxItem(null, string.Empty));
                foreach (MyFeature Feature in Pair.Value.Item2.Values)
                    Box.Items.Add(new MyComboBoxItem(Feature, Feature.Text));
                Box.Format += (sender, e) => { MyComboBoxItem Item = e.ListItem as MyComboBoxItem; if (Item != null) e.Value = Item.GetText(0); };
                Box.FormattingEnabled = true;
                m_Panel_Feature.Controls.Add(Label);
                m_Panel_Feature.Controls.Add(Box);
                // If the same key occurs in both dictionaries, the later drop-down replaces the
                // earlier one in the map.
                m_Dict_Feature[Pair.Key] = Box;
                // Each row is 22 px high with a 4 px gap. With three key rows at Y 2, 28 and 54,
                // the cylinder rows start at 80.
                Y += 26;
            }
        }

        private void _InitFeatureCtrls()
        {
            // Clearing both the panel and the map lets a second initialisation rebuild the rows
            // instead of stacking them.
            m_Panel_Feature.Controls.Clear();
            m_Dict_Feature.Clear();
            int Y = 2;
            _AddFeatureCtrls(MyArtData.DictKeyFeature, FeatureKeyCtrlCnt, ref Y);
            _AddFeatureCtrls(MyArtData.DictCylFeature, FeatureCylCtrlCnt, ref Y);
        }

        private void _WriteFeatureCtrls()
        {
            MyDictionary<string, string> Dict = DbP_Cluster.Cus_Feature;
            foreach (var Pair in m_Dict_Feature)
            {
                string OptNo;
                // Resetting to the blank item first means a feature with no stored option shows as
                // empty.
                Pair.Value.SelectedIndex = 0;
                if (Dict == null || !Dict.TryGetValue(Pair.Key, out OptNo)) continue;
                // The search starts at 1 to skip the blank item, and it matches on option number.
                // If several options share a number, the last one stays selected.
                for (int i = 1; i < Pair.Value.Items.Count; i++)
                    if (((MyFeature)((MyComboBoxItem)Pair.Value.Items[i]).p_Value).m_opt.m_OptNo == OptNo) Pair.Value.SelectedIndex = i;
            }
        }

        private void _ReadFeatureCtrls()
        {
            // With no feature rows, the stored Cus_Feature is left untouched rather than replaced
            // by an empty map.
            if (m_Dict_Feature.Count == 0) return;
            // A new map replaces the stored one as a whole. Features left blank are simply absent
            // from it.
            MyDictionary<string, string> Dict = new MyDictionary<string, string>();
            foreach (var Pair in m_Dict_Feature)
            {
                MyComboBoxItem Item = Pair.Value.SelectedItem as MyComboBoxItem;
                MyFeature Feature = Item == null ? null : Item.p_Value as MyFeature;
                if (Feature != null) Dict[Pair.Key] = Feature.m_opt.m_OptNo;
            }
            DbP_Cluster.Cus_Feature = Dict;
        }

        public MyCtrl_ProgSett_Options(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            InitializeComponent();
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            // Set before any control changes, so a read triggered during setup cannot store
            // half-built values.
            p_ReadCtrlDataLocked = true;

            // The panel is hidden while the feature rows are created and shown again at the end.
            myTableLayoutPanel1.Visible = false;

            myLabel_TitleLogin.Text = MyCult.GetStr(StrID.Registration);

            radioButton_WithoutLogin.ForeColor      = MyAppearance.Color_TextForeColor;
            radioButton_WithoutLogin.Font           = MyAppearance.Font_Label;
            radioButton_WithoutLogin.Text           = MyCult.GetStr(StrID.WithoutLogin);

            radioButton_LoginRequired.ForeColor     = MyAppearance.Color_TextForeColor;
            radioButton_LoginRequired.Font          = MyAppearance.Font_Label;
            radioButton_LoginRequired.Text          = MyCult.GetStr(StrID.LoginRequired);

            _InitFeatureCtrls();

            myTableLayoutPanel1.Visible = true;

            p_ReadCtrlDataLocked = false;
        }

        private bool p_ReadCtrlDataLocked { get; set; }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // While locked, the method reports success without storing anything.
            if (p_ReadCtrlDataLocked) return true;

            DbP_Cluster.Cus_UseLogin = radioButton_LoginRequired.Checked;
            _ReadFeatureCtrls();

            return true;
        }

        public override void OnWriteCtrlData()
        {
            // Setting Checked and SelectedIndex below can lead to reads, and the lock keeps those
            // from writing partly loaded values back.
            p_ReadCtrlDataLocked = true;

            bool UseLogin = DbP_Cluster.Cus_UseLogin;
            radioButton_WithoutLogin.Checked = UseLogin == false;
            radioButton_LoginRequired.Checked =UseLogin == true;
            _WriteFeatureCtrls();

            p_ReadCtrlDataLocked = false;
        }
    }
}
