/*
 * Represents one key record in the main database table and keeps its dependent values consistent
 * before each insert and update. Field descriptors are resolved once in the static constructor and
 * shared by all instances. Insert and update both run _Fix_Values, which normalises the status,
 * clears fields the key type does not use, adjusts the electronic description and picks the Epos
 * record. An update captures the stored suiting ID before writing and compares it afterwards, so
 * that a suiting left without keys can be deleted automatically. GetCellInfo and GetValue turn
 * stored fields and virtual display fields into grid text, taking article and suiting data into
 * account.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.Article;
using System;
using System.Linq;

namespace KeyMagic.Sources.DataBase
{
    using MyDbB = MyDbMaster<TblID_Main, FldID_Main>.MyDbB;
    using MyFldB = MyDbMaster<TblID_Main, FldID_Main>.MyFldB;
    using MyRecB = MyDbMaster<TblID_Main, FldID_Main>.MyRecB;

    /// <summary>
    /// Keys use only suiting side A; every side-B member returns 0 or false and ignores what it is
    /// given, so code written for cylinders, which have two sides, can treat keys the same way.
    /// </summary>
    public class MyRecMain_Key : MyDbMaster<TblID_Main, FldID_Main>.MyRecB, IMyRecMain_KeyOrCylOrSuiting, IMyRecMain_KeyOrCyl, IMyRecMain_Protect, IMyRecMain_Stu, IMyRecMain_KeyOrCylOrJourKeyOrCyl, IMyRecMain_Status, IMyMatrixRec_KeyOrCyl
    {
        #region Init

        public override TblID_Main p_TblID { get { return TblID_Main.Key; } }

        /// <summary>
        /// Static field descriptors, filled once by the static constructor and shared by every key
        /// record; the properties further down read and write through them.
        /// </summary>
        public static MyFldMain Fld_LockSys_ID;
        public static MyFldMain Fld_Suiting_ID;
        public static MyFldMain Fld_Order_ID;
        public static MyFldMain Fld_Person_ID;
        public static MyFldMain Fld_Epos_ID;
        public static MyFldMain Fld_Struct; // SubCont_Struct
        public static MyFldMain Fld_ElecDesc;
        public static MyFldMain Fld_KeyType;
        public static MyFldMain Fld_Guid;
        public static MyFldMain Fld_Desc_VirtDisp;
        public static MyFldMain Fld_Suiting_VirtDisp;
        public static MyFldMain Fld_ContNo;
        public static MyFldMain Fld_Desc;
        public static MyFldMain Fld_Article_VirtDisp;
        public static MyFldMain Fld_Epos_VirtDisp;
        public static MyFldMain Fld_User;
        public static MyFldMain Fld_Quantity;

        /// <summary>
        /// Maps each key type to the fields that type does not use; Fix_ArticleDepVal resets each
        /// listed field to its empty value.
        /// </summary>
        static CommonClasses.MyDictionary<KeyType, CommonClasses.MyList<MyFldMain>> m_Dict_KeyType2Fld;
        static MyFldMain m_Fld_Suiting_Unique_VirtDisp;

        /// <summary>
        /// Runs once before the first use of the class, so the descriptors and the map are ready
        /// before any record is built.
        /// </summary>
        static MyRecMain_Key()
        {
            m_Fld_Suiting_Unique_VirtDisp = MyFldMain.Get(FldID_Main.KeySuiting_Unique_VirtDisp);

            Fld_LockSys_ID = MyFldMain.Get(FldID_Main.Key_FK_LockSys_ID);
            Fld_Suiting_ID = MyFldMain.Get(FldID_Main.Key_FK_Suiting_ID);
            Fld_Order_ID = MyFldMain.Get(FldID_Main.Key_FK_Order_ID);
            Fld_Person_ID = MyFldMain.Get(FldID_Main.Key_FK_Person_ID);
            Fld_Epos_ID = MyFldMain.Get(FldID_Main.Key_FK_Epos_ID);
            Fld_Epos_VirtDisp = MyFldMain.Get(FldID_Main.Key_Epos_VirtDisp);
            Fld_Struct = MyFldMain.Get(FldID_Main.Key_SubCont_Struct);
            Fld_ElecDesc = MyFldMain.Get(FldID_Main.Key_ElecDesc);
            Fld_KeyType = MyFldMain.Get(FldID_Main.Key_Type);
            Fld_Guid = MyFldMain.Get(FldID_Main.Key_GUID);
            Fld_Desc_VirtDisp = MyFldMain.Get(FldID_Main.Key_Desc_VirtDisp);
            Fld_Suiting_VirtDisp = MyFldMain.Get(FldID_Main.Key_Suiting_VirtDisp);

            Fld_ContNo = MyFldMain.Get(FldID_Main.Key_ContNo);
            Fld_Desc = MyFldMain.Get(FldID_Main.Key_Desc);
            Fld_Article_VirtDisp = MyFldMain.Get(FldID_Main.Key_Article_VirtDisp);

            Fld_User = MyFldMain.Get(FldID_Main.Key_User);
            Fld_Quantity = MyFldMain.Get(FldID_Main.Key_Quantity);

            // The map is filled in a local and assigned at the end. Mech keys clear the electronic
            // description, Elec and MechElec_Suiting_No keys clear the suiting link and the
            // structure, and MechElec_Suiting_Yes keys keep everything.
            CommonClasses.MyDictionary<KeyType, CommonClasses.MyList<MyFldMain>> dict_KeyType2Fld = new CommonClasses.MyDictionary<KeyType, CommonClasses.MyList<MyFldMain>>();
            dict_KeyType2Fld.Add(KeyType.Mech, new CommonClasses.MyList<MyFldMain>(Fld_ElecDesc));
            dict_KeyType2Fld.Add(KeyType.Elec, new CommonClasses.MyList<MyFldMain>(Fld_Suiting_ID, Fld_Struct));
            dict_KeyType2Fld.Add(KeyType.MechElec_Suiting_No, new CommonClasses.MyList<MyFldMain>(Fld_Suiting_ID, Fld_Struct));
            dict_KeyType2Fld.Add(KeyType.MechElec_Suiting_Yes, new CommonClasses.MyList<MyFldMain>());
            m_Dict_KeyType2Fld = dict_KeyType2Fld;
        }
        /// <summary>
        /// Returns Fld_Suiting_ID whether or not SideA is set; without SideA it first shows a debug
        /// message box.
        /// </summary>
        public static MyFldB GetSuitingFld(RecFlag Flag)
        {
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                return Fld_Suiting_ID;
            else
            {
                MyEnvironment.ShowDebugMsgBox("GetSuitingFld(): Flag not set");
                return Fld_Suiting_ID;
            }
        }

        public MyRecMain_Key(MyDbB Db, object[] SqlValues)
            : base(Db, SqlValues)
        {
        }

        /// <summary>
        /// Writing the suiting display text does not store the text. It hands the text to
        /// Connect_Suiting, which links this key to a suiting on side A; every other field is
        /// stored normally.
        /// </summary>
        public override void SetValue<T>(MyFldB Fld, T Value)
        {
            if (Fld.p_FldID == FldID_Main.Key_Suiting_VirtDisp)
            {
                MyRecMain_Suiting.Connect_Suiting(RecFlag.SideA, this, false, Value as string);
            }
            else
                base.SetValue(Fld, Value);
        }
        /// <summary>
        /// The container field of a new record starts as an empty MyCont_Key instead of the base
        /// default.
        /// </summary>
        public override object Value_Init(MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_Main.Key_Container)
                return new MyCont_Key(null);
            return base.Value_Init(Fld);
        }
        /// <summary>
        /// The raw container value read from the database is wrapped in a MyCont_Key, so
        /// p_Container always sees that type.
        /// </summary>
        public override object Value_ConvertFromDb(MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.Key_Container)
                return new MyCont_Key(Value);
            return base.Value_ConvertFromDb(Fld, Value);
        }

        /// <summary>
        /// Makes the status agree with the person link. A depot key with no person always ends up
        /// as Key_Depot01, so Depot02 with no person drops back to Depot01. A key in any other
        /// status that has a person becomes Key_Issued.
        /// </summary>
        void Fix_Status()
        {
            switch (this.p_Status)
            {
                case Status.Key_Depot01:
                case Status.Key_Depot02:
                    if (this.p_PersonID == 0)
                        this.p_Status = Status.Key_Depot01;
                    break;

                default:
                    if (this.p_PersonID != 0)
                        this.p_Status = Status.Key_Issued;
                    break;
            }
        }

        public MyRecMain_LockSys GetForeignRec_LockSys()
        {
            return this.GetForeignRec(Fld_LockSys_ID) as MyRecMain_LockSys;
        }
        /// <summary>
        /// The ForeignFld argument is not read; the lookup always uses Fld_Suiting_ID.
        /// </summary>
        public MyRecMain_Suiting GetForeignRec_Suiting(MyFldMain ForeignFld)
        {
            return this.GetForeignRec(Fld_Suiting_ID) as MyRecMain_Suiting;
        }
        /// <summary>
        /// Flag is not read either, since a key has only the side-A suiting link.
        /// </summary>
        public MyRecMain_Suiting GetForeignRec_Suiting(RecFlag Flag)
        {
            return this.GetForeignRec(Fld_Suiting_ID) as MyRecMain_Suiting;
        }
        public MyRecMain_Epos GetForeignRec_Epos()
        {
            return this.GetForeignRec(Fld_Epos_ID) as MyRecMain_Epos;
        }

        /// <summary>
        /// An invalid user sort key is replaced with a key placed after the last existing key
        /// (MyTblMain.p_Key.EnsureSortKey_Last). The values are then normalised before the row is
        /// written.
        /// </summary>
        public override void InsertRecPre(InsFlag flag)
        {
            if (!MyUserSort.IsValid(p_SortKey))
            {
                MyEnvironment.ShowDebugMsgBox("User defined sort key not valid");
                p_SortKey = MyTblMain.p_Key.EnsureSortKey_Last(0);
            }
            _Fix_Values();
        }

        /// <summary>
        /// Reads the suiting ID straight from the stored row, not from the in-memory value, so the
        /// value from before the pending update can be compared later. The result is 0 unless
        /// exactly one value comes back and it is an int, which includes a missing row or a NULL
        /// column.
        /// </summary>
        public void Load_OldSuitingID(out int OldSuitingID)
        {
            object[] Values = DbM_Cluster.M.ExecuteReader_Value(MyDbB.SqlFormat("SELECT {0} FROM {1} WHERE {2} = {3}", Fld_Suiting_ID, this.p_Tbl, this.p_Tbl.p_PrimaryKey, this.p_ID));
            if (Values != null && Values.Length == 1 && Values[0].GetType() == typeof(int))
                OldSuitingID = (int)Values[0];
            else
                OldSuitingID = 0;
        }
        /// <summary>
        /// Deletes the previous suiting when this key no longer points to it and
        /// CanAutoDeleteSuiting allows it. Example: an update from suiting 12 to 15 loads suiting
        /// 12 and may delete it; 0 to 15 or 12 to 12 does nothing.
        /// </summary>
        void CleanUp_Suiting(int OldSuitingID, int NewSuitingID)
        {
            if (OldSuitingID == 0)
                return;
            if (OldSuitingID == NewSuitingID)
                return;
            MyRecMain_Suiting Suiting = DbM_Cluster.M.LoadRec_ByPrimaryId<MyRecMain_Suiting>(OldSuitingID);
            if (Suiting != null)
            {
                if (Suiting.CanAutoDeleteSuiting())
                    Suiting.DeleteRec();
            }
        }

        /// <summary>
        /// Passes the stored suiting ID from UpdateRecPre to UpdateRecPost. It only holds a fresh
        /// value when UpdateRecPre ran for the same update without No_CleanUpSuiting.
        /// </summary>
        int oldSuitingID;
        /// <summary>
        /// Values are fixed before the old suiting ID is read, and the read goes to the database,
        /// so it still returns the value from before this update's write.
        /// </summary>
        public override void UpdateRecPre(UpdFlag flag)
        {
            _Fix_Values();

            if (!MyDbB.IsUpdFlagSet(flag, UpdFlag.No_CleanUpSuiting))
            {
                Load_OldSuitingID(out oldSuitingID);
            }
        }
        /// <summary>
        /// Uses the same flag test as UpdateRecPre, so the cleanup runs only when the old ID was
        /// loaded for this update.
        /// </summary>
        public override void UpdateRecPost(UpdFlag flag)
        {
            if (!MyDbB.IsUpdFlagSet(flag, UpdFlag.No_CleanUpSuiting))
            {
                CleanUp_Suiting(oldSuitingID, GetForeignID(Fld_Suiting_ID));
            }
        }

        /// <summary>
        /// Protection is checked first, so a protected key that also has a person reports Protect.
        /// Any key still linked to a person cannot be deleted.
        /// </summary>
        public override DeleteState CanDelete()
        {
            if (this.p_ProtectType == ProtectType.Protected)
                return DeleteState.Protect;
            else if (this.p_PersonID != 0)
                return DeleteState.Key_ReservedOrIssued;
            return base.CanDelete();
        }

        /// <summary>
        /// After the row is deleted, the suiting this key pointed to is checked for automatic
        /// deletion. The new ID is passed as 0, so only a key with no suiting skips the check.
        /// </summary>
        public override void DeleteStep_Post()
        {
            CleanUp_Suiting(GetForeignID(Fld_Suiting_ID), 0);
        }

        /// <summary>
        /// The order matters: the status is fixed from the person link first, then
        /// article-dependent fields (which may change the key type), and last the Epos link, which
        /// reads the article's media type.
        /// </summary>
        void _Fix_Values()
        {
            Fix_Status();
            Fix_ArticleDepVal();
            FixEpos();
        }

        /// <summary>
        /// Art.Fix_KeyType runs first so the dictionary lookup below uses the key type after the
        /// article has adjusted it.
        /// </summary>
        void Fix_ArticleDepVal()
        {
            MyArt Art = this.ArtItem.Art;

            Art.Fix_KeyType(this);

            // Fill with empty values
            CommonClasses.MyList<MyFldMain> FldToImport_List;
            // A key type missing from m_Dict_KeyType2Fld only triggers a debug message; no fields
            // are cleared.
            if (m_Dict_KeyType2Fld.TryGetValue(this.p_KeyType, out FldToImport_List))
            {
                foreach (MyFldMain FldToImport in FldToImport_List)
                {
                    object EmptyVal = null;
                    switch (FldToImport.p_FldID)
                    {
                        case FldID_Main.Key_ElecDesc:
                            EmptyVal = string.Empty;
                            break;
                        case FldID_Main.Key_FK_Suiting_ID:
                            EmptyVal = 0;
                            break;
                        case FldID_Main.Key_SubCont_Struct: // Struct
                            EmptyVal = MyCont_Struct.New(StuObjType.Empty);
                            break;
                        default:
                            MyEnvironment.ShowDebugMsgBox(string.Format("Fld not supported: {0}", FldToImport));
                            break;
                    }
                    // A field with no empty value defined (the default branch) is left as it is.
                    if (EmptyVal != null)
                        this.SetValue(FldToImport, EmptyVal);
                }
            }
            else
                MyEnvironment.ShowDebugMsgBox();

            // This read goes through the GetValue override, so if the article has a fixed
            // description and the stored text is blank, the fixed text is returned. If the article
            // has a fixed, non-blank description, that text is stored. If the article has no fixed
            // description, the stored text is upper-cased, for example "ab12" becomes "AB12".
            string ElecDesc = this.GetValue<string>(Fld_ElecDesc);
            if (Art.HasFixElecDesc)
            {
                if (!string.IsNullOrWhiteSpace(Art.FixElecDesc))
                    ElecDesc = Art.FixElecDesc;
            }
            else
                ElecDesc = ElecDesc.ToUpper();
            this.SetValue(Fld_ElecDesc, ElecDesc);
        }
        /// <summary>
        /// Decides the Epos link. The link is cleared when there is no lock system or the article
        /// has no media type. It is left untouched when the article item has an error or the key is
        /// protected. It is kept when the linked Epos belongs to the same lock system and has the
        /// article's media type.
        /// </summary>
        void FixEpos()
        {
            MyRecMain_LockSys LockSys = GetForeignRec_LockSys();

            if (LockSys == null)
            {
                p_EposID = 0;
                return;
            }

            MyArtItem ArtItem = this.ArtItem;
            if (ArtItem.OnError)
                return;
            if (this.p_ProtectType == ProtectType.Protected)
                return;

            MyArt Art = ArtItem.Art;

            if (Art.EposMediaType == EposMediaType.None)
            {
                p_EposID = 0;
                return;
            }
            
            MyRecMain_Epos Epos = GetForeignRec_Epos();
            if (Epos != null)
            {
                // An Epos from a different lock system is treated as if no Epos were linked.
                if (Epos.p_LockSysID != this.p_LockSysID)
                    Epos = null;
            }
            if (Epos != null)
            {
                if (Epos.p_MediaType == Art.EposMediaType)
                    return;
            }

            // Only articles with a fixed Epos description get a link. The first cached Epos of
            // this lock system with the article's media type is reused; if there is none, a new
            // one is created and inserted right away so that it has an ID to store.
            if (Art.HasFixEposDesc)
            {

                Epos = MyLockSys_Cache.GetList(LockSys, TblID_Main.Epos).FirstOrDefault(x => ((MyRecMain_Epos)x).p_MediaType == Art.EposMediaType) as MyRecMain_Epos;
                if (Epos == null)
                {
                    Epos = DbM_Cluster.M.NewRec_Epos(LockSys.p_ID, Art.EposMediaType);
                    Epos.InsertRec();
                }

                p_EposID = Epos.p_ID;
            }
            else
            {
                p_EposID = 0;
            }
        }
        public EposMediaType EposMediaType_Article { get { return this.ArtItem.Art.EposMediaType; } }
        /// <summary>
        /// Gives the Epos editor state for a key. With no record or no media type, the editor is
        /// read-only and it and its button are disabled. With User_AllTechnologies it is editable.
        /// With any other media type it is enabled but read-only.
        /// </summary>
        public static void EposMediaTypeInfo(MyRecMain_Key rec, out bool readOnly, out bool enabled, out bool btnEnabled)
        {
            if (rec == null || rec.EposMediaType_Article == EposMediaType.None)
            {
                readOnly = true;
                enabled = false;
                btnEnabled = false;
            }
            else
            {
                if (rec.EposMediaType_Article == EposMediaType.User_AllTechnologies)
                    readOnly = false;
                else
                    readOnly = true;
                enabled = true;
                btnEnabled = true;
            }
        }

        /// <summary>
        /// For the electronic description only, a blank stored value is replaced by the article's
        /// fixed description when the article has one; the stored value is not changed.
        /// </summary>
        public override T GetValue<T>(MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.Key_ElecDesc:
                    MyArt Art = this.ArtItem.Art;
                    if (Art.HasFixElecDesc)
                    {
                        string val = base.GetValue<string>(Fld);
                        if (string.IsNullOrWhiteSpace(val))
                            return (T)(object)Art.FixElecDesc;
                        else
                            return (T)(object)val;
                    }
                    break;
            }
            return base.GetValue<T>(Fld);
        }

        /// <summary>
        /// Fields of the KeySuiting table are answered through the linked suiting. The key's own
        /// fields listed in the switch get their own cell text. Anything else, including a null
        /// field, goes to the base class.
        /// </summary>
        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain ToFld = MyCellInfo.Extract<MyFldMain>(o);

            if (ToFld != null)
            {
                if (ToFld.p_TblID == TblID_Main.KeySuiting)
                    return GetCellInfo_Suiting(ToFld);
                else
                {
                    switch (ToFld.p_FldID)
                    {
                        case FldID_Main.Key_Quantity:
                            // The flag sets which quantity to show, checked in order KeyQuantity,
                            // KeyPackedQuantity, KeyPackedQuantityWithoutTrueE, then the stored
                            // quantity. If both KeyQuantity and KeyPackedQuantity are set,
                            // p_MxQuantity wins.
                            PrintMatrix_Flag PrintMatrixFlag = MyTools.FindParam<PrintMatrix_Flag>(p);
                            int Quantity;
                            if ((PrintMatrixFlag & PrintMatrix_Flag.KeyQuantity) == PrintMatrix_Flag.KeyQuantity)
                                Quantity = p_MxQuantity;
                            else if ((PrintMatrixFlag & PrintMatrix_Flag.KeyPackedQuantity) == PrintMatrix_Flag.KeyPackedQuantity)
                                Quantity = p_MxPackedQuantity;
                            else if ((PrintMatrixFlag & PrintMatrix_Flag.KeyPackedQuantityWithoutTrueE) == PrintMatrix_Flag.KeyPackedQuantityWithoutTrueE)
                                Quantity = p_MxPackedQuantityWithoutTrueE;
                            else
                                Quantity = p_Quantity;

                            return new MyCellInfo(Quantity.ToString());

                        case FldID_Main.Key_ElecDesc:
                            return new MyCellInfo(GetValue<string>(Fld_ElecDesc));
                        case FldID_Main.Key_ReminderDate:
                            // A reminder date that is now or in the past is marked as an error.
                            return new MyCellInfo(base.GetCellInfo(ToFld).m_Text1, GetValue<DateTime>(ToFld) <= DateTime.Now ? CellInfoFlag.Err : CellInfoFlag.None);

                        // The description shows side A only, while the suiting display combines
                        // SideA and SideB.
                        case FldID_Main.Key_Desc_VirtDisp:
                            return GetCellInfo_Stu(RecFlag.SideA);
                        case FldID_Main.Key_Suiting_VirtDisp:
                            return GetCellInfo_Stu(RecFlag.SideA | RecFlag.SideB);
                        case FldID_Main.Key_Article_VirtDisp:
                            // The format and culture are taken from the extra parameters to format
                            // the article text, and the article status image is shown with it.
                            Tuple<ArtInfoStrFormat, MyCult> Params = MyTools.FindParam2<ArtInfoStrFormat, MyCult>(p);
                            MyArtItem ArtItem = this.ArtItem;
                            return new MyCellInfo(ArtItem.Format_Text(Params.Item1, Params.Item2), ArtItem.StatusImg);

                        case FldID_Main.Key_LockSys_VirtDisp:
                            return new MyCellInfo(MyRecMain_LockSys.FormatDispText(this));

                        case FldID_Main.Key_Epos_VirtDisp:
                            return GetCellInfo_Epos();
                    }
                }
            }
            return base.GetCellInfo(o, p);
        }
        /// <summary>
        /// With no linked suiting, the suiting type is Undefined and both structures are null, so
        /// the cell is built from the lock system, key type and electronic description only.
        /// </summary>
        public MyCellInfo GetCellInfo_Stu(RecFlag Flag)
        {
            MyRecMain_Suiting SuitingRec = GetForeignRec_Suiting(Flag);
            string ElecDesc = GetElecDesc(Flag);
            MyKeyOrCylTypeInfo KeyOrCylTypeInfo = MyKeyOrCylTypeInfo.GetKeyType(this.p_KeyType);
            if (SuitingRec == null)
                return p_Stu.GetCellInfo_Key_ByValues(this.p_LockSysID, KeyOrCylTypeInfo, Flag, SuitingType.Undefined, null, null, ElecDesc);
            else
                return p_Stu.GetCellInfo_Key_ByValues(this.p_LockSysID, KeyOrCylTypeInfo, Flag, SuitingRec.p_SuitingType, SuitingRec.p_Struct, GetStruct(Flag), ElecDesc);
        }
        /// <summary>
        /// Keys without a mechanical part show nothing in suiting columns. The unique suiting field
        /// shows the combined display text, and every other suiting field is read from the linked
        /// side-A suiting, or shows nothing if there is none.
        /// </summary>
        MyCellInfo GetCellInfo_Suiting(MyFldMain Fld, params object[] p)
        {
            if (!GetTypeInfo().m_HasMech)
                return MyCellInfo.Empty;

            if (Fld.p_FldID == FldID_Main.KeySuiting_Unique_VirtDisp)
                return GetCellInfo_Stu(RecFlag.SideA | RecFlag.SideB);

            if (GetTypeInfo().m_HasMech)
            {
                MyRecMain_Suiting SuitingRec = GetForeignRec_Suiting(RecFlag.SideA);
                if (SuitingRec == null)
                    return MyCellInfo.Empty;
                else
                    return SuitingRec.GetCellInfo(Fld, p);
            }
            else
                return MyCellInfo.Empty;
        }
        /// <summary>
        /// Shows the linked Epos description and grid image, or an empty cell when no Epos is
        /// linked.
        /// </summary>
        MyCellInfo GetCellInfo_Epos()
        {
            MyRecMain_Epos Rec = GetForeignRec_Epos();
            if (Rec == null)
            {
                return MyCellInfo.Empty;
            }
            else
            {
                return new MyCellInfo(Rec.p_Desc, Rec.p_Image_ForGridRow);
            }
        }

        #endregion

        #region Matrix Functions

        public MxRecType p_MxRecType { get { return MxRecType.Key; } }
        /// <summary>
        /// A key is never a cylinder side in the matrix; the setters discard their value.
        /// </summary>
        public bool IsMxCylSideA { get { return false; } set { } }
        public bool IsMxCylSideB { get { return false; } set { } }
        /// <summary>
        /// Quantities set by matrix code and read by the Key_Quantity cell in GetCellInfo when the
        /// matching PrintMatrix_Flag is passed.
        /// </summary>
        public int p_MxQuantity { get; set; }
        public int p_MxPackedQuantity { get; set; }
        public int p_MxPackedQuantityWithoutTrueE { get; set; }

        public IMyMatrixRec_Suiting Matrix_GetForeignRec_Suiting()
        {
            return GetForeignRec_Suiting(RecFlag.SideA) as IMyMatrixRec_Suiting;
        }

        #endregion

        #region IMyRecMain_KeyOrCylOrSuiting Members

        /// <summary>
        /// Aliases the person link. The setter keeps a person only while the status is issued or
        /// reserved; in any other status it stores 0 whatever the value. An issued or reserved key
        /// given 0 gets a debug message, and 0 is still stored.
        /// </summary>
        public int p_StatConID
        {
            get { return p_PersonID; }
            set
            {
                if (MyFldValues.IsKeyStatus_IssuedOrReserved(p_Status))
                {
                    if (value == 0)
                        MyEnvironment.ShowDebugMsgBox("PersonID not set");
                    p_PersonID = value;
                }
                else
                {
                    p_PersonID = 0;
                }
            }
        }

        #endregion

        #region IMyRecMain_KeyOrCyl Members

        /// <summary>
        /// Returns the record linked through the person field.
        /// </summary>
        public MyRecB GetConRec()
        {
            return this.GetForeignRec(FldID_Main.Key_FK_Person_ID);
        }

        /// <summary>
        /// Returns true only when the status changes, and only then stamps the change time and the
        /// logged-in user's name, so setting the same status twice leaves the stamps alone.
        /// </summary>
        public bool SetStatus(Status s)
        {
            if (p_Status != s)
            {
                p_Status = s;
                p_LastStatUpd = DateTime.Now;
                p_LastStatUser = DbM_Cluster.M.p_Rec_User.p_LastLoginName;
                return true;
            }
            return false;
        }

        public bool SetStatus_Ordered()
        {
            return SetStatus(Status.Key_Ordered);
        }

        public ProtectType p_ProtectType
        {
            get { return this.GetValue<ProtectType>(FldID_Main.Key_ProtectType); }
            set { this.SetValue<ProtectType>(FldID_Main.Key_ProtectType, value); }
        }
        /// <summary>
        /// Like SetStatus, reports whether the value changed, but writes no stamps.
        /// </summary>
        public bool SetProtectType(ProtectType pt)
        {
            if (p_ProtectType != pt)
            {
                p_ProtectType = pt;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a journal record that is not yet inserted. It holds the old status given by the
        /// caller, the current status, the person ID (0 without a person), the user and the time.
        /// Call it after the status has been changed, because p_StatusNew is read from the record.
        /// </summary>
        public IMyRecMain_Jour NewJour(Status StatOld, MyRecB Pers)
        {
            MyRecMain_JourKey Jour = DbM_Cluster.M.NewRec<MyRecMain_JourKey>();
            Jour.p_MainID = p_ID;
            Jour.p_ConID = Pers == null ? 0 : Pers.p_ID;
            Jour.p_StatusOld = StatOld;
            Jour.p_StatusNew = p_Status;
            Jour.p_StatUser = DbP_Cluster.User_LoggedIn_Name;
            Jour.p_Date = DateTime.Now;
            // Copies every non-virtual field mapped for the journal table. Fields from the Person
            // table come from Pers, others from this key. With a null Pers, person fields are
            // skipped. Only mappings with one target field (m_FldA set, m_FldB null) are copied;
            // any other mapping shows a debug message.
            foreach (var p in MyJourInfo.m_Dict_Orig2Jour[Jour.p_TblID].Where(p => !p.Key.p_IsVirtual))
            {
                MyRecB Rec;
                if (MyEnvironment.Equals(p.Key.p_TblID, TblID_Main.Person))
                    Rec = Pers;
                else
                    Rec = this;
                if (Rec != null)
                {
                    if (p.Value.m_FldA != null && p.Value.m_FldB == null)
                        Jour.CpyFld_NoNull(Rec, p.Key, p.Value.m_FldA);
                    else
                        MyEnvironment.ShowDebugMsgBox(string.Format("Check Fld: {0}", p.Key));
                }
            }
            return Jour;
        }

        /// <summary>
        /// Flag is not read; a key has one electronic description for both sides.
        /// </summary>
        public string GetElecDesc(RecFlag Flag)
        {
            return this.GetValue<string>(MyRecMain_Key.Fld_ElecDesc);
        }

        public void SetElecDesc(RecFlag Flag, string ElecDesc)
        {
            this.SetValue(Fld_ElecDesc, ElecDesc);
        }

        /// <summary>
        /// Display text of the unique suiting virtual field, which GetCellInfo_Suiting renders from
        /// both sides.
        /// </summary>
        public string p_MechDesc
        {
            get { return this.GetText_Disp(m_Fld_Suiting_Unique_VirtDisp); }
        }

        #endregion

        #region IMyRecMain_KeyOrCylOrJourKeyOrCyl Members

        public bool p_IsKey { get { return true; } }

        public int p_LockSysID { get { return this.GetValue<int>(Fld_LockSys_ID); } set { this.SetValue(Fld_LockSys_ID, value); } }

        /// <summary>
        /// Only the key's own suiting foreign key is accepted. Any other field shows a message box
        /// and returns 0.
        /// </summary>
        public int GetSuitingID(MyFldMain Fld)
        {
            if (Fld.p_FldID == FldID_Main.Key_FK_Suiting_ID)
                return GetValue<int>(Fld);
            else
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Fld unknown: {0}", Fld));
                return 0;
            }
        }
        /// <summary>
        /// SideA is tested first, so a flag with both sides returns the side-A ID. SideB alone
        /// returns 0. With neither set, a debug message is shown and 0 returned.
        /// </summary>
        public int GetSuitingID(RecFlag Flag)
        {
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                return GetValue<int>(MyRecMain_Key.Fld_Suiting_ID);
            else if (DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
                return 0;
            else
            {
                MyEnvironment.ShowDebugMsgBox("SetSuitingID(): Flag not set");
                return 0;
            }
        }
        public void SetSuitingID(MyFldMain Fld, int ID)
        {
            if (Fld.p_FldID == FldID_Main.Key_FK_Suiting_ID)
                SetValue(Fld, ID);
            else
                MyEnvironment.ShowDebugMsgBox(string.Format("Fld unknown: {0}", Fld));
        }
        /// <summary>
        /// SideB alone is ignored silently; only a flag with neither side shows a debug message.
        /// </summary>
        public void SetSuitingID(RecFlag Flag, int ID)
        {
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                SetValue(MyRecMain_Key.Fld_Suiting_ID, ID);
            else if (!DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
                MyEnvironment.ShowDebugMsgBox("SetSuitingID(): Flag not set");
        }

        public int p_SuitingA_ID { get { return this.GetValue<int>(Fld_Suiting_ID); } set { this.SetValue(Fld_Suiting_ID, value); } }
        public int p_SuitingB_ID { get { return 0; } set { } }

        public int p_OrderID { get { return this.GetValue<int>(Fld_Order_ID); } set { this.SetValue(Fld_Order_ID, value); } }
        public int p_PersonID { get { return this.GetValue<int>(FldID_Main.Key_FK_Person_ID); } set { this.SetValue(FldID_Main.Key_FK_Person_ID, value); } }
        public int p_EposID { get { return this.GetValue<int>(Fld_Epos_ID); } set { this.SetValue(Fld_Epos_ID, value); } }
        public float p_Deposit { get { return this.GetValue<float>(FldID_Main.Key_Deposit); } set { this.SetValue(FldID_Main.Key_Deposit, value); } }

        #endregion

        #region IMyRecMain_KeyOrCylOrJourKeyOrCylOrSuiting Members

        public Status p_Status { get { return this.GetValue<Status>(FldID_Main.Key_Status); } set { this.SetValue(FldID_Main.Key_Status, value); } }
        public DateTime p_LastStatUpd { get { return this.GetValue<DateTime>(FldID_Main.Key_LastStatUpd); } set { this.SetValue(FldID_Main.Key_LastStatUpd, value); } }
        public int p_Quantity { get { return this.GetValue<int>(FldID_Main.Key_Quantity); } set { this.SetValue(FldID_Main.Key_Quantity, value); } }
        public string p_LastStatUser { get { return this.GetValue<string>(FldID_Main.Key_LastStatUser); } set { this.SetValue(FldID_Main.Key_LastStatUser, value); } }
        public string p_Repository { get { return this.GetValue<string>(FldID_Main.Key_Repository); } set { this.SetValue(FldID_Main.Key_Repository, value); } }
        public DateTime p_ReminderDate { get { return this.GetValue<DateTime>(FldID_Main.Key_ReminderDate); } set { this.SetValue(FldID_Main.Key_ReminderDate, value); } }

        /// <summary>
        /// Built from this record by New_ByRec each time it is read; methods that use it several
        /// times read it once into a local.
        /// </summary>
        public MyArtItem ArtItem
        {
            get { return MyArtItem.New_ByRec(this); }
        }

        public string p_Article { get { return this.GetValue<string>(FldID_Main.Key_Article); } set { this.SetValue(FldID_Main.Key_Article, value); } }
        public string p_Suiting_VirtDisp
        {
            get { return this.GetText_Disp(Fld_Suiting_VirtDisp); }
        }
        public Guid p_Guid { get { return this.GetValue<Guid>(Fld_Guid); } set { this.SetValue(Fld_Guid, value); } }
        public string p_Article_Disp
        {
            get { return this.ArtItem.Format_Text(ArtInfoStrFormat.Disp_Art_With_Options, null); }
        }
        public string GetArticle_ForOrder(out bool changed)
        {
            ArtType artType;
            return MyArtItem.GetArticle_Order(this, out changed, out artType);
        }
        public string p_Note { get { return this.GetValue<string>(FldID_Main.Key_Note); } set { this.SetValue(FldID_Main.Key_Note, value); } }
        public string p_User { get { return this.GetValue<string>(FldID_Main.Key_User); } set { this.SetValue(FldID_Main.Key_User, value); } }
        public string p_Desc { get { return this.GetValue<string>(Fld_Desc); } set { this.SetValue(Fld_Desc, value); } }
        public DateTime p_ImportDate { get { return this.GetValue<DateTime>(FldID_Main.Key_ImportDate); } set { this.SetValue(FldID_Main.Key_ImportDate, value); } }
        public string p_ContNo { get { return this.GetValue<string>(Fld_ContNo); } set { this.SetValue(Fld_ContNo, value); } }

        public KeyType p_KeyType { get { return this.GetValue<KeyType>(Fld_KeyType); } set { this.SetValue(Fld_KeyType, value); } }
        public MyKeyOrCylTypeInfo GetTypeInfo()
        {
            return MyKeyOrCylTypeInfo.GetKeyType(this.p_KeyType);
        }
        /// <summary>
        /// Renders the whole description cell and checks that its structure validation code is OK.
        /// </summary>
        public bool IsValid_VirtDesc { get { return GetCellInfo(Fld_Desc_VirtDisp).ParamAs<MyStuCellInfoParam>().m_ValidCode == StuValidCode.OK; } }

        public string p_SortKey { get { return this.GetValue<string>(FldID_Main.Key_SortKey); } set { this.SetValue(FldID_Main.Key_SortKey, value); } }

        #endregion

        #region IMyRecMain_Stu Members

        public MyCont_Key p_Container { get { return this.GetValue<MyCont_Key>(FldID_Main.Key_Container); } set { this.SetValue(FldID_Main.Key_Container, value); } }

        /// <summary>
        /// The structure rules come from the linked lock system; without one, an empty MyStu is
        /// returned.
        /// </summary>
        public MyStu p_Stu
        {
            get
            {
                MyRecMain_LockSys LockSys = GetForeignRec_LockSys();
                if (LockSys == null)
                    return MyStu.NewEmpty();
                else
                    return LockSys.p_Stu;
            }
        }

        /// <summary>
        /// The structure is held in the container field, chosen by side flag.
        /// </summary>
        public MyCont_Struct GetStruct(RecFlag Flag)
        {
            return this.p_Container.GetStruct(Flag);
        }
        public void SetStruct(RecFlag Flag, MyCont_Struct Struct)
        {
            this.p_Container.SetStruct(Flag, Struct);
        }

        #endregion

        #region IMyRecMain_KeyOrCylOrSuitingOrRecV Members

        /// <summary>
        /// Text of the description cell built by GetCellInfo_Stu for side A.
        /// </summary>
        public string p_Desc_VirtDisp { get { return GetCellInfo(Fld_Desc_VirtDisp).m_Text1; } }

        #endregion
    }
}
