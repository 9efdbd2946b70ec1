/*
 * Keeps the saved state of forms and users: each form's rectangle, splitter positions and window
 * state, a privilege's rights, import option settings and most-recently-used lists. Each container
 * class registers its members once in a static dictionary keyed by ContID, and each of its stored
 * properties reads and writes through GetValue and SetValue with that ID. MyCont_FormState takes
 * its defaults, size limits and flags from MyFormStateInitData, which builds them per form ID and
 * places the start rectangle on the working area or against the main form's size.
 * MyCont_User_State gathers form-state records while loading, keeps only those whose form class is
 * ProjUser, and then adds defaults for any such form still missing.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace KeyMagic.Sources {
    /// <summary>
    /// Stores one form's rectangle, splitter positions and window state; size limits and behaviour
    /// flags are not stored but come from p_InitData, which is derived from p_FormID.
    /// </summary>
    public class MyCont_FormState : MyContainer<MyCont_FormState> {
        /// <summary>
        /// Marks a splitter position that has no value yet; the parameterless constructor puts it
        /// in all five split members, and MyFormStateInitData uses the same -1 for forms without
        /// that splitter.
        /// </summary>
        public const int NOT_INITIALIZED = -1;
        #region Member
        /// <summary>
        /// Registers the eight stored members once for the type; GetValue and SetValue look entries
        /// up here by ContID, and the two enum members carry their enum type and an Unknown
        /// default.
        /// </summary>
        public static MyDictionary<int, MyContItem> m_Member_Dict = RegisterMember(new[] {
            new MyContItem(ContID.FormState_FormID,         ContTypeClass.Int_Enum,       typeof(FormID),       FormID.Unknown ),
            new MyContItem(ContID.FormState_Rect,           ContTypeClass.Rectangle ),
            new MyContItem(ContID.FormState_VerSplit1,      ContTypeClass.Int32 ),
            new MyContItem(ContID.FormState_VerSplit2,      ContTypeClass.Int32 ),
            new MyContItem(ContID.FormState_HorSplitA,      ContTypeClass.Int32 ),
            new MyContItem(ContID.FormState_HorSplitB,      ContTypeClass.Int32 ),
            new MyContItem(ContID.FormState_Ctrl_HorSplit1, ContTypeClass.Int32 ),
            new MyContItem(ContID.FormState_State,          ContTypeClass.Int_Enum,       typeof(FormWndState), FormWndState.Unknown ),
        });
        /// <summary>
        /// Returns the static registration, so all instances share one member table.
        /// </summary>
        public override MyDictionary<int, MyContItem> p_Member_Dict {
            get { return m_Member_Dict; }
        }
        #endregion

        #region Construct
        /// <summary>
        /// Gives a blank record, as made while records are read back during loading; p_InitData is
        /// not read here, so no defaults are looked up while p_FormID is still Unknown.
        /// </summary>
        public MyCont_FormState() {
            p_FormID           = FormID.Unknown;
            p_Rect             = Rectangle.Empty;
            p_VerSplit1        = NOT_INITIALIZED;
            p_VerSplit2        = NOT_INITIALIZED;
            p_HorSplitA        = NOT_INITIALIZED;
            p_HorSplitB        = NOT_INITIALIZED;
            p_Ctrl_HorSplit1   = NOT_INITIALIZED;
            p_State            = FormWndState.Normal;
        }
        /// <summary>
        /// Builds a record filled with the defaults of the given form; Load_CheckAndFix uses it for
        /// forms that had no saved state.
        /// </summary>
        public static MyCont_FormState New(FormID ID) {
            MyCont_FormState Ret = new();
            Ret.InitDefault(ID);
            return Ret;
        }
        /// <summary>
        /// p_FormID must be assigned before p_InitData is read, because p_InitData is created from
        /// p_FormID on first access and then cached; reading it while the ID is still Unknown
        /// reaches the throwing default branch of MyFormStateInitData. p_State keeps the Normal set
        /// by the constructor.
        /// </summary>
        private void InitDefault(FormID ID) {
            p_FormID         = ID;
            p_Rect           = p_InitData.p_Rect;
            p_VerSplit1      = p_InitData.p_VerSplit1;
            p_VerSplit2      = p_InitData.p_VerSplit2;
            p_HorSplitA      = p_InitData.p_HorSplitA;
            p_HorSplitB      = p_InitData.p_HorSplitB;
            p_Ctrl_HorSplit1 = p_InitData.p_Ctrl_HorSplit1;
        }
        /// <summary>
        /// Sorts form IDs into classes; every ID not listed falls into ProjUser, and only ProjUser
        /// forms are kept and given defaults by MyCont_User_State during loading.
        /// </summary>
        public static FormClass GetFormClass(FormID ID) {
            return ID switch {
                FormID.Unknown              => FormClass.Unknown,
                FormID.MessageBox or FormID.MessageBoxTiny          => FormClass.None,
                FormID.MainMask             => FormClass.ProjUser_Module,
                FormID.Main or
                FormID.Login or
                FormID.License or
                FormID.LicenseData or
                FormID.ProjNew or
                FormID.ProjOpen or
                FormID.SaveLocation or
                FormID.ProgSett_Addresses or
                FormID.ProgSett_Users or
                FormID.ProgSett_Templates or
                FormID.ProgSett_Privileges or
                FormID.ProgSett_Logos or
                FormID.ProgSett_Options or
                FormID.NewByProject or 
                FormID.Update or
                FormID.Select_Address or
                FormID.PlaceHolder          => FormClass.WndUser,
                _                           => FormClass.ProjUser,
            };
        }
        #endregion

        #region Init
        /// <summary>
        /// Set on the first read of p_InitData and never rebuilt, so a later change to p_FormID
        /// does not change the size limits or flags in use.
        /// </summary>
        private MyFormStateInitData? m_InitData;
        public MyFormStateInitData p_InitData {
            get {
                m_InitData ??= new(p_FormID);
                return m_InitData;
            }
        }
        /// <summary>
        /// True only when every bit of Flag is set in this form's default flags.
        /// </summary>
        public bool IsSet(FormStateFlag Flag) {
            return p_InitData.IsSet(Flag);
        }
        #endregion

        #region FormID
        public FormID p_FormID {
            get { return (FormID)GetValue(ContID.FormState_FormID)!; }
            set { SetValue(ContID.FormState_FormID, value); }
        }
        #endregion

        #region Rect
        /// <summary>
        /// The limits are applied on read, so the stored value stays as written while callers see
        /// it within the form's minimum and maximum.
        /// </summary>
        public Rectangle p_Rect {
            get {
                Rectangle rc = (Rectangle)GetValue(ContID.FormState_Rect)!;
                // Forms without LocationAndSize, such as MainMask, get the stored rectangle
                // unchanged.
                if (IsSet(FormStateFlag.LocationAndSize)) {
                    // A maximum of 0 means no upper bound, so only the minimum applies; e.g. Main
                    // has minimum 800x600 and no maximum, so a stored width of 640 reads back as
                    // Math.Max(640, 800) = 800.
                    if (p_InitData.p_MaxSize.Width == 0) {
                        rc.Width = Math.Max(rc.Width, p_InitData.p_MinSize.Width);
                    } else {
                        // With a maximum set, the width goes through MyTools.Limit with both
                        // bounds; Login, for example, has 400 as minimum and 800 as maximum width.
                        rc.Width = MyTools.Limit(rc.Width, p_InitData.p_MinSize.Width, p_InitData.p_MaxSize.Width);
                    }
                    if (p_InitData.p_MaxSize.Height == 0) {
                        rc.Height = Math.Max(rc.Height, p_InitData.p_MinSize.Height);
                    } else {
                        rc.Height = MyTools.Limit(rc.Height, p_InitData.p_MinSize.Height, p_InitData.p_MaxSize.Height);
                    }
                }
                return rc;
            }
            set { SetValue(ContID.FormState_Rect, value); }
        }
        public int p_VerSplit1 {
            get { return (int)GetValue(ContID.FormState_VerSplit1)!; }
            set { SetValue(ContID.FormState_VerSplit1, value); }
        }
        public int p_VerSplit2 {
            get { return (int)GetValue(ContID.FormState_VerSplit2)!; }
            set { SetValue(ContID.FormState_VerSplit2, value); }
        }
        public int p_HorSplitA {
            get { return (int)GetValue(ContID.FormState_HorSplitA)!; }
            set { SetValue(ContID.FormState_HorSplitA, value); }
        }
        public int p_HorSplitB {
            get { return (int)GetValue(ContID.FormState_HorSplitB)!; }
            set { SetValue(ContID.FormState_HorSplitB, value); }
        }
        public int p_Ctrl_HorSplit1 {
            get { return (int)GetValue(ContID.FormState_Ctrl_HorSplit1)!; }
            set { SetValue(ContID.FormState_Ctrl_HorSplit1, value); }
        }
        #endregion

        #region State
        /// <summary>
        /// Private: callers go through p_FormWindowState, which applies the maximize flag and the
        /// state mapping.
        /// </summary>
        private FormWndState p_State {
            get { return (FormWndState)GetValue(ContID.FormState_State)!; }
            set { SetValue(ContID.FormState_State, value); }
        }
        #endregion

        #region More Read-Write-Properties
        /// <summary>
        /// Reads the limited p_Rect, changes only the location and writes it back, so setting the
        /// location also stores the limited size in place of the raw stored one.
        /// </summary>
        public Point p_Location {
            get { return p_Rect.Location; }
            set {
                Rectangle rc = p_Rect;
                rc.Location = value;
                p_Rect      = rc;
            }
        }
        public Size p_Size {
            get { return p_Rect.Size; }
            set {
                Rectangle rc = p_Rect;
                // Unlike the p_Rect getter, a maximum of 0 is replaced here by the working area
                // width or height, so a size set this way is also bounded above by the working
                // area.
                rc.Size = new Size(MyTools.Limit(value.Width, p_InitData.p_MinSize.Width, p_InitData.p_MaxSize.Width == 0 ? SystemInformation.WorkingArea.Width : p_InitData.p_MaxSize.Width ),
                                   MyTools.Limit(value.Height, p_InitData.p_MinSize.Height, p_InitData.p_MaxSize.Height == 0 ? SystemInformation.WorkingArea.Height : p_InitData.p_MaxSize.Height));
                p_Rect  = rc;
            }
        }
        public FormWindowState p_FormWindowState {
            get {
                // Only forms whose defaults include WindowState_Max_Allowed can read back
                // Maximized, and of the forms set up in MyFormStateInitData only Main has it; a
                // stored Minimized or unknown state always reads back as Normal.
                if (IsSet(FormStateFlag.WindowState_Max_Allowed)) {
                    return p_State switch {
                        FormWndState.Normal => FormWindowState.Normal,
                        FormWndState.Minimized => FormWindowState.Normal,
                        FormWndState.Maximized => FormWindowState.Maximized,
                        _ => FormWindowState.Normal,
                    };
                } else {
                    return FormWindowState.Normal;
                }
            }
            set {
                // Values outside the three named WinForms states are stored as Normal.
                p_State = value switch {
                    FormWindowState.Normal => FormWndState.Normal,
                    FormWindowState.Minimized => FormWndState.Minimized,
                    FormWindowState.Maximized => FormWndState.Maximized,
                    _ => FormWndState.Normal,
                };
            }
        }
        #endregion
    }
    #region Struct
    /// <summary>
    /// Built-in defaults for one form ID: flags, start rectangle, minimum and maximum size and
    /// splitter positions, with the rectangle positioned once at construction.
    /// </summary>
    public class MyFormStateInitData {
        /// <summary>
        /// While null, non-main forms are fitted and centered on the working area; once set, they
        /// are centered against this form's current rectangle size.
        /// </summary>
        public static MyCont_FormState? p_FormState_Main { get; set; }
        /// <summary>
        /// Flags_Split1 combines location and size handling with one vertical splitter;
        /// Flags_Split2 adds the second vertical splitter and the control's horizontal splitter.
        /// </summary>
        private const FormStateFlag Flags_Split1 = FormStateFlag.LocationAndSize | FormStateFlag.VerSplit1;
        private const FormStateFlag Flags_Split2 = Flags_Split1 | FormStateFlag.VerSplit2 | FormStateFlag.Ctrl_HorSplit1;
        #region Construct
        public MyFormStateInitData(FormID ID) {
            _Init(ID);
        }
        /// <summary>
        /// Resets every field first so that each case only sets what differs; a maximum of 0 is
        /// read as unbounded by MyCont_FormState.
        /// </summary>
        private void _Init(FormID ID) {
            p_FormID         = ID;
            p_Flags          = FormStateFlag.None;
            p_Rect           = Rectangle.Empty;
            p_MinSize        = new Size(0, 0);
            p_MaxSize        = new Size(0, 0);
            p_VerSplit1      = -1;
            p_VerSplit2      = -1;
            p_HorSplitA      = -1;
            p_HorSplitB      = -1;
            p_Ctrl_HorSplit1 = -1;
            // Any form ID without a case here, FormID.Unknown included, ends in the throwing
            // default branch.
            switch (ID) {
            case FormID.Main:
                p_Flags = FormStateFlag.LocationAndSize | FormStateFlag.VerSplit1 | FormStateFlag.HorSplitA | FormStateFlag.WindowState_Min_Allowed | FormStateFlag.WindowState_Max_Allowed;
                p_Rect = new Rectangle(0, 0, 1500, 900);    p_MinSize = new Size(800, 600);
                p_VerSplit1 = 280;  p_HorSplitA = 500;
                break;
            case FormID.Login:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 400, 250);     p_MinSize = new Size(400, 250);     p_MaxSize = new Size(800, 250);
                break;
            case FormID.License:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 600, 450);     p_MinSize = new Size(600, 450);
                break;
            case FormID.LicenseData:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 670, 600);     p_MinSize = new Size(670, 600);
                break;
            case FormID.PlaceHolder:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 600, 650);     p_MinSize = new Size(400, 250);
                break;
            case FormID.ProgSett_Addresses:
            case FormID.ProgSett_Users:
            case FormID.ProgSett_Privileges:
            case FormID.ProgSett_Logos:
            case FormID.ProgSett_Options:
                p_Flags = Flags_Split1;
                // The start height 500 is below the minimum height 640, so MyCont_FormState's
                // p_Rect getter reads such a form's height back as Math.Max(500, 640) = 640.
                p_Rect = new Rectangle(0, 0, 700, 500);     p_MinSize = new Size(520, 640);
                p_VerSplit1 = 150;
                break;
            case FormID.SaveLocation:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 700, 400);     p_MinSize = new Size(520, 300);
                break;
            case FormID.SelectKeySuiting:
            case FormID.SelectCylSuiting:
            case FormID.SelectPerson:
            case FormID.SelectLockSys:
            case FormID.Select_Address:
                p_Flags = Flags_Split1;
                p_Rect = new Rectangle(0, 0, 700, 500);     p_MinSize = new Size(520, 460);
                p_VerSplit1 = 150;
                break;
            case FormID.ProgSett_Templates:
                p_Flags = Flags_Split2;
                p_Rect = new Rectangle(0, 0, 1100, 500);    p_MinSize = new Size(520, 640);
                // The horizontal split starts at half the start height in integer division: 500 /
                // 2 = 250.
                p_VerSplit1 = 150;  p_VerSplit2 = 400;  p_Ctrl_HorSplit1 = p_Rect.Height / 2;
                break;
            case FormID.ProjSett:
                p_Flags = Flags_Split2;
                p_Rect = new Rectangle(0, 0, 866, 585);     p_MinSize = new Size(520, 460);
                // 585 / 2 gives 292, the remainder dropped.
                p_VerSplit1 = 200;  p_VerSplit2 = 400;  p_Ctrl_HorSplit1 = p_Rect.Height / 2;
                break;
            case FormID.Import:
                p_Flags = Flags_Split1;
                p_Rect = new Rectangle(0, 0, 900, 600);     p_MinSize = new Size(514, 600);
                p_VerSplit1 = 150;
                break;
            case FormID.ImpExp_ShowErr:
                p_Flags = Flags_Split1;
                p_Rect = new Rectangle(0, 0, 900, 555);     p_MinSize = new Size(514, 520);
                p_VerSplit1 = 150;
                break;
            case FormID.Export:
                p_Flags = Flags_Split1;
                p_Rect = new Rectangle(0, 0, 900, 555);     p_MinSize = new Size(700, 520);
                p_VerSplit1 = 150;
                break;
            case FormID.ProjNew:
                p_Flags = Flags_Split1;
                p_Rect = new Rectangle(0, 0, 650, 400);     p_MinSize = new Size(500, 400);
                p_VerSplit1 = 150;
                break;
            case FormID.ProjOpen:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 700, 420);     p_MinSize = new Size(500, 420);
                p_VerSplit1 = 150;
                break;
            case FormID.UserDefSort:
            case FormID.Sort:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 700, 420);     p_MinSize = new Size(500, 420);
                p_VerSplit1 = 150;
                break;
            case FormID.KeyArticle:
                p_Flags = Flags_Split1;
                p_Rect = new Rectangle(0, 0, 724, 500);     p_MinSize = new Size(700, 470);
                p_VerSplit1 = 150;
                break;
            case FormID.CylArticle:
                p_Flags = Flags_Split1;
                // Width 724 is below the minimum 850, and with no maximum the p_Rect getter reads
                // it back as 850.
                p_Rect = new Rectangle(0, 0, 724, 585);     p_MinSize = new Size(850, 615);
                p_VerSplit1 = 150;
                break;
            case FormID.ChgState_Key:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 500, 540);     p_MinSize = new Size(450, 540);
                p_VerSplit1 = 170;
                break;
            case FormID.ChgState_Cyl:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 500, 420);     p_MinSize = new Size(450, 420);
                p_VerSplit1 = 170;
                break;
            case FormID.ChgState_Ord:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 500, 358);     p_MinSize = new Size(450, 358);
                p_VerSplit1 = 170;
                break;
            case FormID.Print:
                p_Flags = Flags_Split2;
                p_Rect = new Rectangle(0, 0, 1100, 710);    p_MinSize = new Size(520, 710);
                p_VerSplit1 = 220;  p_VerSplit2 = 400;  p_Ctrl_HorSplit1 = p_Rect.Height / 2;
                break;
            case FormID.LockSysNewOrChg:
                p_Flags = Flags_Split1;
                p_Rect = new Rectangle(0, 0, 900, 730);     p_MinSize = new Size(900, 730);
                p_VerSplit1 = 150;
                break;
            case FormID.Reminder:
            case FormID.Epos:
            case FormID.Filter:
                p_Flags = Flags_Split1;
                p_Rect = new Rectangle(0, 0, 700, 460);     p_MinSize = new Size(520, 460);
                p_VerSplit1 = 150;
                break;
            case FormID.Copy:
                p_Flags = Flags_Split1;
                p_Rect = new Rectangle(0, 0, 700, 500);     p_MinSize = new Size(520, 500);
                p_VerSplit1 = 160;
                break;
            case FormID.Find:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 865, 630);     p_MinSize = new Size(865, 630);
                break;
            case FormID.Update:
            case FormID.Delete:
            case FormID.OrderUndo:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 500, 350);     p_MinSize = new Size(500, 300);     p_MaxSize = new Size(700, 400);
                break;
            case FormID.NewByProject:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 500, 350);     p_MinSize = new Size(500, 500);     p_MaxSize = new Size(700, 600);
                break;
            case FormID.OrderAddress:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 700, 450);     p_MinSize = new Size(500, 450);
                break;
            case FormID.ReplaceNew:
                p_Flags = Flags_Split1;
                p_Rect = new Rectangle(0, 0, 1200, 515);    p_MinSize = new Size(700, 515);
                p_VerSplit1 = 150;
                break;
            // MainMask has no LocationAndSize, so its rectangle stays empty and the positioning
            // step below is skipped.
            case FormID.MainMask:
                p_Flags = FormStateFlag.VerSplit1 | FormStateFlag.HorSplitB;
                break;
            case FormID.MessageBox:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 500, 400);     p_MinSize = new Size(500, 400);
                break;
            case FormID.MessageBoxTiny:
                p_Flags = FormStateFlag.LocationAndSize;
                p_Rect = new Rectangle(0, 0, 400, 200);     p_MinSize = new Size(400, 200);
                break;
            // No flags: the rectangle stays empty and all splitters stay -1.
            case FormID.WaitDlg:
                p_Flags = FormStateFlag.None;
                break;
            default:                    throw new Exception();
            }
            // Positions the start rectangle only for forms that handle location and size.
            if (IsSet(FormStateFlag.LocationAndSize)) {
                Rectangle rc = p_Rect;
                // The main form is shrunk to fit the working area and centered on it; e.g. a
                // 1366x728 working area gives width min(1500, 1366) = 1366, height min(900, 728) =
                // 728, and X = Y = 0.
                if (p_FormID == FormID.Main) {
                    rc.Width    = Math.Min(p_Rect.Width, SystemInformation.WorkingArea.Width);
                    rc.Height   = Math.Min(p_Rect.Height, SystemInformation.WorkingArea.Height);
                    rc.X        = Math.Max((SystemInformation.WorkingArea.Width - rc.Width) / 2, 0);
                    rc.Y        = Math.Max((SystemInformation.WorkingArea.Height - rc.Height) / 2, 0);
                    p_Rect      = rc;
                } else {
                    if (p_FormState_Main == null) {
                        rc.Width    = Math.Min(p_Rect.Width, SystemInformation.WorkingArea.Width);
                        rc.Height   = Math.Min(p_Rect.Height, SystemInformation.WorkingArea.Height);
                        rc.X        = Math.Max((SystemInformation.WorkingArea.Width - rc.Width) / 2, 0);
                        rc.Y        = Math.Max((SystemInformation.WorkingArea.Height - rc.Height) / 2, 0);
                    } else {
                        // X and Y are half the difference between the main form's limited size and
                        // this form's size, floored at 0, and the main form's own location is not
                        // added; for Login with the main form at 1500x900, X = (1500 - 400) / 2 =
                        // 550 and Y = (900 - 250) / 2 = 325. Size is not cut to the working area
                        // in this branch.
                        rc.X        = Math.Max((p_FormState_Main.p_Rect.Width - rc.Width) / 2, 0);
                        rc.Y        = Math.Max((p_FormState_Main.p_Rect.Height - rc.Height) / 2, 0);
                    }
                    p_Rect      = rc;
                }
            }
        }
        #endregion

        #region Init Data
        public FormID            p_FormID           { get; set; }
        public FormStateFlag     p_Flags            { get; set; }
        public Rectangle         p_Rect             { get; set; }
        public Size              p_MinSize          { get; set; }
        public Size              p_MaxSize          { get; set; }
        public int               p_VerSplit1        { get; set; }
        public int               p_VerSplit2        { get; set; }
        public int               p_HorSplitA        { get; set; }
        public int               p_HorSplitB        { get; set; }
        public int               p_Ctrl_HorSplit1   { get; set; }
        #endregion

        #region More
        /// <summary>
        /// Requires all bits of Flag, so a combined value such as Flags_Split1 is true only when
        /// every flag in it is set.
        /// </summary>
        public bool IsSet(FormStateFlag Flag) { return (p_Flags & Flag) == Flag; }
        #endregion
    }
    #endregion

    /// <summary>
    /// Holds the set of user rights granted to one privilege, stored as a single hash-set member.
    /// </summary>
    public class MyCont_User_Privilege : MyContainer<MyCont_User_Privilege> {
        #region Member
        public static MyDictionary<int, MyContItem> m_Member_Dict = RegisterMember(new[] {
            new MyContItem(ContID.User_Privilege_Rights,   ContTypeClass.Hash_Rights   ),
        });
        public override MyDictionary<int, MyContItem> p_Member_Dict {
            get { return m_Member_Dict; }
        }
        #endregion

        #region Construct
        public MyCont_User_Privilege() {
            p_Rights = new();
        }
        #endregion

        #region More
        #region Init
        /// <summary>
        /// Adds rights according to the system privilege that the GUID maps to; p_Rights is not
        /// cleared first, so calling it on a filled set merges both.
        /// </summary>
        public void Init(Guid g) {
            // A GUID that is not one of the system privileges gets the same four basic rights as
            // Info.
            if (MyRecAppData_Privilege.p_Dict_System_Guid.ContainsKey(g)) {
                switch (MyRecAppData_Privilege.p_Dict_System_Guid[g]) {
                case PrivilegeID.Administrator: {
                    // Administrator receives each UserRightID value returned by
                    // MyTools.GetEnumValues, called with Unknown.
                    foreach(var x in MyTools.GetEnumValues<UserRightID>(UserRightID.Unknown)) {
                        p_Rights.Add(x);
                    }
                    break;
                }
                case PrivilegeID.Planer: {
                    // Planer gets every right of Admin plus Export, Import and Planer.
                    p_Rights.AddRange(UserRightID.Proj_AllUser_Docu,
                                      UserRightID.Proj_AllUser_Address,
                                      UserRightID.CreateKeyJour,
                                      UserRightID.CreateCylJour,
                                      UserRightID.CreateOrdJour,
                                      UserRightID.Export,
                                      UserRightID.Import,
                                      UserRightID.Print,
                                      UserRightID.Administration,
                                      UserRightID.Planer);
                    break;
                }
                case PrivilegeID.Admin: {
                    p_Rights.AddRange(UserRightID.Proj_AllUser_Docu,
                                      UserRightID.Proj_AllUser_Address,
                                      UserRightID.CreateKeyJour,
                                      UserRightID.CreateCylJour,
                                      UserRightID.CreateOrdJour,
                                      UserRightID.Print,
                                      UserRightID.Administration);
                    break;
                }
                case PrivilegeID.Info:
                // Info and any other mapped privilege get the basic rights: CreateKeyJour,
                // CreateCylJour, CreateOrdJour and Print.
                default: {
                    p_Rights.AddRange(UserRightID.CreateKeyJour,
                                      UserRightID.CreateCylJour,
                                      UserRightID.CreateOrdJour,
                                      UserRightID.Print);
                    break;
                }
                }
            } else {
                p_Rights.AddRange(UserRightID.CreateKeyJour,
                                  UserRightID.CreateCylJour,
                                  UserRightID.CreateOrdJour,
                                  UserRightID.Print);
            }
        }
        #endregion

        #region Get
        public bool HasUserRight(UserRightID ID) {
            return p_Rights.Contains(ID);
        }
        /// <summary>
        /// Stops at the first right found; an empty sequence gives false.
        /// </summary>
        public bool HasAnyUserRight(IEnumerable<UserRightID> e) {
            foreach(var ID in e) {
                if(p_Rights.Contains(ID)) {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Set
        /// <summary>
        /// Flips membership: adds the right when absent and removes it when present.
        /// </summary>
        public void ToggleUserRight(UserRightID ID) {
            if(p_Rights.Contains(ID)) {
                p_Rights.Remove(ID);
            } else {
                p_Rights.Add(ID);
            }
        }
        /// <summary>
        /// Only adds; a right already present stays, whereas ToggleUserRight would remove it.
        /// </summary>
        public void SetUserRight(UserRightID ID) {
            p_Rights.TryAdd(ID);
        }
        #endregion
        #endregion
        #region Properties
        /// <summary>
        /// The constructor assigns a new empty set, so the methods above work on a set from the
        /// start.
        /// </summary>
        public MyHashSet<UserRightID> p_Rights {
            get { return (MyHashSet<UserRightID>)GetValue(ContID.User_Privilege_Rights)!; }
            set { SetValue(ContID.User_Privilege_Rights, value); }
        }
        #endregion   
    }
    #region MyImpOptState
    /// <summary>
    /// Match modes for one KwdRid entry; MatchCon is created empty in the constructor, so it is not
    /// null after construction.
    /// </summary>
    public class MyImpOptStateItem {
        #region Construct
        public MyImpOptStateItem() {
            MatchCon    = new MyDictionary<KwdRid,MatchMode>();
        }
        #endregion

        #region Properties
        public MatchMode                        MatchRec    { get; set; }
        public MatchMode                        MatchFld    { get; set; }
        public MyDictionary<KwdRid,MatchMode>   MatchCon    { get; set; }
        #endregion
    }
    /// <summary>
    /// Option state for one import/export type, kept by MyCont_User_State in p_ImpOptState; it
    /// starts with ShowOpt off, ShowHint on and an empty per-KwdRid dictionary.
    /// </summary>
    public class MyImpOptState {
        #region Construct
        public MyImpOptState() {
            ShowOpt = false;
            ShowHint = true;
            Dict        = new MyDictionary<KwdRid,MyImpOptStateItem>();
        }
        #endregion

        #region Properties
        public bool                             ShowOpt     { get; set; }
        public bool                             ShowHint    { get; set; }
        public MyDictionary<KwdRid,MyImpOptStateItem>   Dict        { get; set; }
        #endregion
    }
    #endregion
    /// <summary>
    /// Holds the most-recently-used document GUIDs and import/export types, the form states, the
    /// StatusChgPrint flag and import option state; form states are rebuilt in stages while
    /// loading.
    /// </summary>
    public class MyCont_User_State : MyContainer<MyCont_User_State> {
        #region Member
        public static MyDictionary<int, MyContItem> m_Member_Dict = RegisterMember(new[] {
            new MyContItem(ContID.User_State_List_Lru_Docu,         ContTypeClass.List_Guid   ),
            new MyContItem(ContID.User_State_Dict_FormState,        ContTypeClass.Dict_FormState              ),
            new MyContItem(ContID.User_State_List_Lru_ImpExpType,   ContTypeClass.List_ImpExpType   ),
            new MyContItem(ContID.User_State_StatusChgPrint,        ContTypeClass.Bool,                 defValue: true ),
            new MyContItem(ContID.User_State_ImpOpt,                ContTypeClass.Dict_ImpOptState  ),
        });
        public override MyDictionary<int, MyContItem> p_Member_Dict {
            get { return m_Member_Dict; }
        }
        #endregion

        #region Construct
        /// <summary>
        /// p_StatusChgPrint is not assigned here; its member entry is registered with defValue
        /// true.
        /// </summary>
        public MyCont_User_State() {
            p_LruDocu               = new();
            p_LruImpExpType         = new();
            p_FormState             = new MyDictionary<FormID, MyCont_FormState>();
            p_ImpOptState           = new MyDictionary<ImpExpType, MyImpOptState>();
        }
        #endregion

        #region Load&Save steps
        /// <summary>
        /// Used only between Load_Step1 and Load_Step2: the list gathers every form-state record
        /// read, and the current record receives the item values that follow it.
        /// </summary>
        private MyList<MyCont_FormState>? m_List_FormState;
        private MyCont_FormState? m_CurrentFormState;
        /// <summary>
        /// Must run before items are read; without the list, Item_Load ignores ID 1050 and no
        /// form-state record is collected.
        /// </summary>
        public override void Load_Step1() {
            m_List_FormState    = new MyList<MyCont_FormState>();
            m_CurrentFormState  = null;
        }
        /// <summary>
        /// Replaces p_FormState with the collected records whose form class is ProjUser and drops
        /// the rest; the temporary list is then released, so a second call finds it null and leaves
        /// p_FormState empty.
        /// </summary>
        public override void Load_Step2() {
            p_FormState.Clear();
            if(m_List_FormState != null) {
                foreach(var x in m_List_FormState) {
                    if (MyCont_FormState.GetFormClass(x.p_FormID) == FormClass.ProjUser) {
                        // Keyed by form ID, so several records with the same ID end up as one
                        // entry, as TryUpdateOrAdd decides.
                        p_FormState.TryUpdateOrAdd(x.p_FormID, x);
                    }
                }
                m_List_FormState.Clear();
                m_List_FormState = null;
            }
            m_CurrentFormState = null;
        }
        /// <summary>
        /// Adds a default state from MyCont_FormState.New for each ProjUser ID returned by
        /// GetEnumValues that was not loaded; entries already present are left unchanged.
        /// </summary>
        public override void Load_CheckAndFix(object? Param) {
            foreach(var x in MyTools.GetEnumValues<FormID>(ID => MyCont_FormState.GetFormClass(ID) == FormClass.ProjUser)) {
                if(!p_FormState.ContainsKey(x)) {
                    p_FormState.Add(x, MyCont_FormState.New(x));
                }
            }
        }
        /// <summary>
        /// Routes stored items by ID: 1050 opens a new form-state record, 1051 to 1058 go to the
        /// most recently opened record, and all other IDs go to the base loader.
        /// </summary>
        public override void Item_Load(int ID, string s) {
            switch (ID) {
            case 1050: {
                if(m_List_FormState != null) {
                    m_CurrentFormState = new();
                    m_List_FormState.Add(m_CurrentFormState);
                }
                break;
            }
            case >= 1051 and <= 1058: {
                // Values that arrive before any 1050 have no current record and are dropped.
                if (m_CurrentFormState != null) {
                    m_CurrentFormState.Item_Load(ID, s);
                }
                break;
            }
            default: { base.Item_Load(ID, s); break; }
            }
        }
        #endregion

        #region LRU
        private const int MAX_LRU_DOCU_ITEM = 30;
        /// <summary>
        /// Moves g to the front, removing any earlier copies, then cuts the list to 30 entries;
        /// e.g. with 30 entries and a new GUID the list grows to 31 and RemoveRange(30, 1) drops
        /// the oldest.
        /// </summary>
        public void SetLruDocu(Guid g) {
            p_LruDocu.RemoveAll(Guid => Guid == g);
            p_LruDocu.Insert(0, g);
            if (p_LruDocu.Count > MAX_LRU_DOCU_ITEM) {
                p_LruDocu.RemoveRange(MAX_LRU_DOCU_ITEM, p_LruDocu.Count - MAX_LRU_DOCU_ITEM);
            }
        }
        private const int MAX_LRU_IMPEXP_ITEM = 50;
        /// <summary>
        /// Same most-recent-first rule for import/export types, capped at 50; an entry already
        /// present moves to the front without changing the count.
        /// </summary>
        public void SetLruImpExpType(ImpExpType t) {
            p_LruImpExpType.RemoveAll(x => x == t);
            p_LruImpExpType.Insert(0, t);
            if (p_LruImpExpType.Count > MAX_LRU_IMPEXP_ITEM) {
                p_LruImpExpType.RemoveRange(MAX_LRU_IMPEXP_ITEM, p_LruImpExpType.Count - MAX_LRU_IMPEXP_ITEM);
            }
        }
        #endregion

        #region Properties
        public MyList<Guid> p_LruDocu {
            get { return (MyList<Guid>)GetValue(ContID.User_State_List_Lru_Docu)!; }
            set { SetValue(ContID.User_State_List_Lru_Docu, value); }
        }
        public MyList<ImpExpType> p_LruImpExpType {
            get { return (MyList<ImpExpType>)GetValue(ContID.User_State_List_Lru_ImpExpType)!; }
            set { SetValue(ContID.User_State_List_Lru_ImpExpType, value); }
        }
        /// <summary>
        /// Filled from saved records in Load_Step2 and completed with defaults in Load_CheckAndFix.
        /// </summary>
        public MyDictionary<FormID, MyCont_FormState>   p_FormState         { 
            get { return (MyDictionary<FormID, MyCont_FormState>)GetValue(ContID.User_State_Dict_FormState)!; }
            set { SetValue(ContID.User_State_Dict_FormState, value); }
        }
        public bool                                     p_StatusChgPrint    { 
            get { return (bool)GetValue(ContID.User_State_StatusChgPrint)!; }
            set { SetValue(ContID.User_State_StatusChgPrint, value); }
        }
        /// <summary>
        /// Keyed by import/export type and created empty by the constructor.
        /// </summary>
        public MyDictionary<ImpExpType, MyImpOptState>  p_ImpOptState       {
            get { return (MyDictionary<ImpExpType, MyImpOptState>)GetValue(ContID.User_State_ImpOpt)!; }
            set { SetValue(ContID.User_State_ImpOpt, value); }
        }
        #endregion
    }
}
