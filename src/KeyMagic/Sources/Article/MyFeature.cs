using System;
using System.Collections.Generic;
using System.Linq;
using CommonClasses;
using System.Drawing;
using KeyMagic.Properties;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources.Article
{
    /// <summary>
    /// Pairs one variable with one option, plus an optional specific function name that marks the
    /// pair as a spec feature.
    /// </summary>
    public class MyFeature
    {
        // -----------------------------
        public MyVar m_var;          // Variable (from database)
        /// <summary>
        /// Empty or whitespace means a plain option; any other text makes IsSpecFeature true and is
        /// the key used for the keyword format.
        /// </summary>
        public string m_spec_func;   // Specific Function Name (if any) 
        public MyOpt m_opt;          // Feature/Option for the Variable 

        // -----------------------------
        public MyFeature(MyVar var, string spec_func, MyOpt opt)
        {
            m_var = var;
            m_spec_func = spec_func;
            m_opt = opt;
        }

        // -----------------------------
        public bool IsSpecFeature => !string.IsNullOrWhiteSpace(m_spec_func);
        /// <summary>
        /// All three default options count as default, so callers that test IsDefault treat Keep
        /// and Reset like the plain default.
        /// </summary>
        public bool IsDefault => m_opt == MyOpt.Feature_Default || m_opt == MyOpt.Feature_Default_Keep || m_opt == MyOpt.Feature_Default_Reset;

        // -----------------------------
        public Image Img => IsDefault
            ? Resources.OptDefault_16x16
            : Resources.OptFeature_16x16;

        // -----------------------------
        public string Text => IsSpecFeature
            ? MyCult.GetStr_Format("{0} - {1}", m_opt.Desc.FirstCharToUpper(), MyCult.GetStr(StrID.LockSys_Feature))
            : m_opt.Desc.FirstCharToUpper();

        // -----------------------------
        public bool IsEqual(MyFeature other)
        {
            // Equality uses the variable and the option only; m_spec_func is not compared.
            if (other == null) return false;
            if (this == other) return true;

            // compare
            return m_var == other.m_var && m_opt == other.m_opt;
        }
    }

    
    // #########################################################################################

    // -----------------------
    public class MyFeatureList
    {
        // -------------
        public MyVar Var;
        /// <summary>
        /// Holds every option available for Var, in the order TryParse met them.
        /// </summary>
        public MyList<MyFeature> ListFeature;      // List of Feature per Variable (Key/Cyl) for a Sys
        public MyFeature FeatureSel;               // Feature (Opt) to be used for the Variable

        // -------------
        public MyFeatureList(MyVar var)
        {
            Var = var;
            ListFeature = new MyList<MyFeature>();
            // A new list starts on Feature_Default, so FeatureSel is set from construction onward.
            FeatureSel = new MyFeature(var, "", MyOpt.Feature_Default);
        }

        // -------------
        public bool IsEqual(MyFeatureList featureList)
        {
            if (featureList == null) return false;
            if (this == featureList) return true;

            // compare one by one
            if (ListFeature.Count != featureList.ListFeature.Count) return false;
            for (int i = 0; i < ListFeature.Count; i++)
            {
                var myFeature = ListFeature[i];
                var myFeature2 = featureList.ListFeature[i];
                // Entries are compared as references, so both lists must hold the same instances
                // in the same order.
                if (myFeature != myFeature2) return false;
            }

            // compare FeatureSel
            return FeatureSel.IsEqual(featureList.FeatureSel);
        }
    }
    
    // #########################################################################################

    // -----------------------------------------
    // NOTE (FEATURE) :
    //    (example) sys = "FORD M2C929-WC PATS PT3"
    //      KEY#1   : PRECODING = F001 - FACTORY DEFAULT
    //      KEY#2   : LISTING = F001 - FACTORY DEFAULT
    //      KEY#3   : SHARING = F001 - FACTORY DEFAULT
    //      [SPEC] : : : : : KEY#3   : SHARING = F002 - DISABLE
    //      [SPEC] : : : : : CYL#1   : HT = F001 - 8020 APPROVED
    //      [SPEC] : : : : : CYL#3   : HLET = F002 - WITHOUT ADD SECTOR
    //      [SPEC] : : : : : CYL#3   : HLETTYPE = F001 - 7.5MM
    public class MyFeatureInfo
    {
        // Ex xPKLL={ACC,SET,IGN1/2} = xPKLL;ACC;SET;IGN1/2                         # CYL#1 : HT = F001 - 8020 APPROVED
        // Ex yPKEEP=2             = yPKEEP;Q3                                   # CYL#2 : HLET = F002 - WITHOUT ADD SECTOR
        // Ex xPKLL={ACC,IGN1}     = xPKLL;ACC;IGN1                              # CYL#3 : HLET = F003 - WITH ADD SECTOR
        // Ex xPKLL={SET,UNLK}     = xPKLL;SET;UNLK                              # CYL#4 : HLET = F004 - NON GLOW /MACHINE COMP
        // Ex #_HLETTYPE_Q3        = #_HLETTYPE_Q3;Q3                            # CYL#2 : HLETTYPE = F001 - 7.2MM
        // Ex #_IMMOFF_{Q3}        = #_IMMOFF_{Q3}                               # CYL#2 : IMMO = F002 - OFF MODE
        // Ex #_HLET_{SOKEYLINE}   = #_HLET_{SOKEYLINE}                          # CYL#3 : HLET = F003 - WITH ADD SECTOR
        // Ex XP_3_2_TAGS          = XP0051;XP0052                               # CYL#2 : TAG = F001 - 2 TAGS
        // Ex XP_3_2_TAGS          = XP0051;XP0053                               # CYL#2 : TAG = F002 - 2 TAGS
        // Ex #_PRGWDT_{TRNKEY:ULK}= #_PRGWDT_{TRNKEY:ULK}                       # CYL#2 : PRGWDT = F001 - WITHOUT PROGRAMMING WINDOW
        // Ex #_PRGWDT_{TRNKEY:ULK}= #_PRGWDT_{TRNKEY:ULK};PRGWDT                # CYL#3 : PRGWDT = F002 - WITH PROGRAMMING WINDOW
        // Ex #_PRGWDT_{TRNKEY:ULK}= #_PRGWDT_{TRNKEY:ULK};PRGWDT;PRGWDT         # CYL#4 : PRGWDT = F003 - WITH PROGRAMMING WINDOW [REAR]
        // Ex #_PRGWDT_{TRNKEY:ULK}= #_PRGWDT_{TRNKEY:ULK};PRGWDT;PRGWDT||PRGWDT # CYL#5 : PRGWDT = F004 - [FRONT/REAR/STEERING] WITH PROGRAMMING WINDOW
        // Ex #_HLETTYPE_TYPE1     = #_HLETTYPE_TYPE1;HLETTYPE                   # CYL#3 : HLETTYPE = F003 - 7.5MM [BROAD HEAD]
        // 
        // ----------------
        // Case 1
        // 
        // Spec
        //    PRECODING = DISABLE  : #_PRECD_BLANK_KEY            = MT('KyFF', 'S26')	// PEC Special Key Code = KyFF-K
        //    IMMO      = OFF MODE : #_IMMOFF_{Q0}                = #_IMMOFF_{Q0}	// Normal Key
        // 
        // OPT
        //    PRECODING = DISABLE  : n.a. anymore using kwd
        //    IMMO      = OFF MODE : #_IMMOFF_{SKMS}              = #_IMMOFF_{SKMS}	// SKMS Key   (later : SKMS Key (Sk SM=SE))
        //       (database)        : 110=102
        //                                                   Opt(Variable)
        //                                         IMMO                     OFF MODE
        //                                         IMMMO(#_IMMOFF_{SKMS})   SKMS Key
        // ----------------
        // Case 2 [no key variant]
        // Spec
        //    PRECODING = DISABLE  : #_PRECD_BLANK_KEY            = MT('KyFF', 'S26')	// PEC Special Key Code = KyFF-K
        // Opt
        //    PRECODING = F001 - FACTORY DEFAULT
        //    IMMO      = F001 - FACTORY DEFAULT
        // ----------------
        // Case 3 [no key variant]
        // Spec
        //    PRECODING = ENABLE  : #_PRECD_BLANK_KEY = MT('KyFF', 'S25') // Alt Key Code if PRECD Disabled
        // Opt
        //    PRECODING = F001 - FACTORY DEFAULT
        //    IMMO      = F001 - FACTORY DEFAULT
        // ----------------

        // -------------
        public const char DelVarOpt1 = ';';
        /// <summary>
        /// TryParse splits on ';' and ',' written as literals, so these constants and those
        /// literals must stay the same characters.
        /// </summary>
        public const char DelVarOpt2 = '=';
        public const char DelSpecFunc1 = ',';

        // -------------
        private readonly MySortedDictionary<string, MyFeatureList> m_Dict_Key;
        /// <summary>
        /// Both dictionaries are keyed by m_VarNo. IsEqual and TryGetFeatureListByIndex walk p_List
        /// by position, so instances are compared in p_List order.
        /// </summary>
        private readonly MySortedDictionary<string, MyFeatureList> m_Dict_Cyl;

        // -----------------------------
        public bool HasKey => m_Dict_Key.p_Count > 0;
        public bool HasCyl => m_Dict_Cyl.p_Count > 0;

        // -----------------------------
        private MySortedDictionary<string, MyFeatureList> GetDict(bool isKey) => isKey ? m_Dict_Key : m_Dict_Cyl;

        // -----------------------------
        public bool CanEdit(MyFeature feature, bool isKey)
        {
            // With no feature given, the question is whether any key or cylinder variable is
            // editable. That needs a selection that is not a spec feature and at least one option
            // that is not a spec feature.
            if (feature == null)
            {
                // is this info od any feature?
                foreach (var k in new MyList<MyFeatureList>(m_Dict_Key.p_List, m_Dict_Cyl.p_List))
                    if (!k.FeatureSel.IsSpecFeature && k.ListFeature.Any(x => !x.IsSpecFeature))
                        return true;
            }
            else
            {
                // need to determine which dict?
                // use variable to get to the dict
                if (GetDict(isKey).TryGetValue(feature.m_var.m_VarNo, out var featureList))
                    if (!featureList.FeatureSel.IsSpecFeature)
                        return featureList.ListFeature.Any(x => !x.IsSpecFeature);
            }

            // Also reached when the variable is absent from the chosen dictionary or its selection
            // is a spec feature.
            return false;
        }

        // -----------------------------
        public CommonClasses.SystemType Sys { get; set; }

        // -----------------------------
        private MyFeatureInfo(SystemType sys)
        {
            // -------------
            Sys = sys;
            // Both dictionaries stay empty until TryParse fills them. With no mapped system they
            // stay empty, so HasKey and HasCyl are false and ToString gives an empty string.
            m_Dict_Key = new MySortedDictionary<string, MyFeatureList>();
            m_Dict_Cyl = new MySortedDictionary<string, MyFeatureList>();

            // ---------------------
            // NOTE (LOCK SYS MAPPED) :
            //    sys ==> get mapped sys from m_Dict_SysArt
            if (MySysInfo.TryGet_Info_BySysType(sys, out var sys_info) && sys_info.IsArticleSys && MyArtData.m_Dict_SysArt.TryGetValue(sys_info.m_SysTypeMapped, out var lockSys))
                m_sys2art = lockSys;
            else
                m_sys2art = null;
        }

        /// <summary>
        /// Null unless the system is known, is an article system, and its mapped system is in
        /// m_Dict_SysArt.
        /// </summary>
        private Sys2Art m_sys2art;

        // -----------------------------
        private bool TrySelect(string[] saFeature, MyDictionary<string, MyFeature> dict)
        {
            // input type : Eg : ["KEY#1 : PRECODING = F001 - FACTORY DEFAULT", "KEY#3 : SHARING   = F002 - DISABLE"] -----

            // -------------
            var Valid = true;
            // A found entry becomes the selection of its variable, looked up in the key dictionary
            // first and then the cylinder one. With a repeated variable the last entry wins. An
            // empty array returns true.
            foreach (var s in saFeature)
            {
                // Get Feature (from database by key(VARIABLE(key#-cyl#)+OPT))
                if (dict.TryGetValue(s, out var feature))
                {
                    // set
                    if (m_Dict_Key.TryGetValue(feature.m_var.m_VarNo, out var featureList) || m_Dict_Cyl.TryGetValue(feature.m_var.m_VarNo, out featureList))
                        featureList.FeatureSel = feature;
                }
                else
                {
                    // A missing entry marks the result invalid, but the remaining entries are
                    // still applied.
                    Valid = false;
                }
            }

            // -------------
            return Valid;
        }

        // -----------------------------
        private enum Mode
        {
            /// <summary>
            /// FromDB and FromKWD are parse modes only; the three others are output modes for
            /// ToString.
            /// </summary>
            FromDB, FromKWD, ToDB, ToDB_AddGlobalPreset, ToKWDSpecFunc
        }

        // -----------------------------
        private bool TryParse(Mode mode, string s)
        {
            // With no mapped system nothing can be matched, so parsing counts as valid and no
            // variables are listed.
            if (m_sys2art == null) return true;

            // [STEP-1] Prepare the dictionary
            var dict = new MyList<(bool, MyFeature)>();

            // __1. Prepare list for Key/Cyl
            foreach (var x in m_sys2art.m_Dict_Features_Key.Values)
            foreach (var y in x)
                dict.Add((true, y));

            // __
            foreach (var x in m_sys2art.m_Dict_Features_Cyl.Values)
            foreach (var y in x)
                dict.Add((false, y));

            // __2. Mark the default selection
            foreach (var x in m_Dict_Key.p_List)
                x.FeatureSel = new MyFeature(x.Var, "", MyOpt.Feature_Default);

            // __
            foreach (var x in m_Dict_Cyl.p_List)
                x.FeatureSel = new MyFeature(x.Var, "", MyOpt.Feature_Default);

            // __3. Now do the dictionary prepare
            var dictFeature_ByVarOpt = new MyDictionary<string, MyFeature>();                                    // KEY : VAR=OPT
            // TryAdd keeps the first feature for a repeated key. Later ones still reach
            // ListFeature but can never be selected through these lookups.
            var dictFeature_BySpecFunc = new MyDictionary<string, MyFeature>();                                  // KEY : SpecFunc

            // Key features come first, then cylinder features. Lists created here start on
            // Feature_Default through the MyFeatureList constructor.
            foreach (var (isKey, feature) in dict)
            {
                // __
                dictFeature_ByVarOpt.TryAdd(MyExtensions.Join('=', new[] {feature.m_var.m_VarNo, feature.m_opt.m_OptNo}), feature);

                // __
                if (feature.IsSpecFeature)
                    dictFeature_BySpecFunc.TryAdd(feature.m_spec_func, feature);

                // __
                var d = GetDict(isKey);

                // A variable's list is created on its first feature and appended to for every
                // later one.
                if (d.TryGetValue(feature.m_var.m_VarNo, out var featureList))
                {
                    featureList.ListFeature.Add(feature);
                }
                else
                {
                    featureList = new MyFeatureList(feature.m_var);
                    featureList.ListFeature.Add(feature);
                    d.Add(feature.m_var.m_VarNo, featureList);
                }
            }

            // [STEP-2] parse the input string and mark the featureList accordingly
            switch (mode)
            {
                // The database form is VarNo=OptNo pairs joined by ';', the same form ToString_DB
                // writes. For example "057=F001;058=F002" selects F001 for 057 and F002 for 058. s
                // must not be null here.
                case Mode.FromDB:  return TrySelect(s.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries), dictFeature_ByVarOpt);
                // The keyword form is specific function names joined by ',', the same form
                // ToString_KWDSpecFunc writes.
                case Mode.FromKWD: return TrySelect(s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), dictFeature_BySpecFunc);
                default:
                    // Output modes cannot be parsed, so the result is false.
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }

            // __
            return false;
        }

        // --------------------------------------
        public static MyFeatureInfo New_ByStr_DB(SystemType sys, string featureStr)
        {
            // ---------------------------------------------------
            // INPUT : PRECODING;F001||LISTING;F001||SHARING;F001
            // RESULT: 
            //    KEY#1 : PRECODING = F001 - FACTORY DEFAULT
            //    KEY#2 : LISTING   = F001 - FACTORY DEFAULT
            //    KEY#3 : SHARING   = F001 - FACTORY DEFAULT

            // -------------
            var fi = new MyFeatureInfo(sys);
            // The validity result is dropped. Unmatched entries simply leave their variables on
            // Feature_Default.
            fi.TryParse(Mode.FromDB, featureStr);
            return fi;
        }

        // --------------------------------------
        public static MyFeatureInfo New_ByStr_KWD(SystemType sys, string featureStr, out bool Valid)
        {
            // ---------------------------------------------------
            // INPUT : PRECODING=FY001||LISTING=FY00x||IMMO=FY00y
            // RESULT:
            //    KEY#1 : PRECODING = F001 - FACTORY DEFAULT
            //    KEY#2 : LISTING   = F001 - FACTORY DEFAULT
            //    KEY#3 : SHARING   = F001 - FACTORY DEFAULT
            //    [SPEC] : : : : : [LISTING  = FY00X:F00X - KyFF LCK]  (is a FY-SKMS Key)
            //    [SPEC] : : : : : [IMMO     = FY00Y:F00X - OFF MODE]  (is a FY-EKMS Key)

            // -------------
            var fi = new MyFeatureInfo(sys);
            // False if any entry matched no feature. True when no mapped system exists.
            Valid = fi.TryParse(Mode.FromKWD, featureStr);
            return fi;
        }

        // ------------
        public bool IsEqual(MyFeatureInfo fi)
        {
            // check
            if (fi == this) return true;                                          // is this me?

            // check count
            if (fi.m_Dict_Key.p_Count != m_Dict_Key.p_Count) return false;        // same Key Count
            // fi must not be null. Only counts and positional list contents are compared, not Sys.
            if (fi.m_Dict_Cyl.p_Count != m_Dict_Cyl.p_Count) return false;        // same Cyl Count

            // check list
            for (var i = 0; i < fi.m_Dict_Key.p_Count; i++)
            {
                // get featureList
                var c2 = fi.m_Dict_Key.p_List[i];
                var c1 = m_Dict_Key.p_List[i];
                // Each pair is compared through MyFeatureList.IsEqual, so options must be the same
                // instances in the same order and the selections must match by variable and
                // option.
                if (!c2.IsEqual(c1)) return false;
            }

            // check list
            for (var i = 0; i < fi.m_Dict_Cyl.p_Count; i++)
            {
                // get featureList
                var c2 = fi.m_Dict_Cyl.p_List[i];
                var c1 = m_Dict_Cyl.p_List[i];
                if (!c2.IsEqual(c1)) return false;
            }

            // return
            return true;
        }

        // ----------------
        public void SetDefault(bool New, bool HasAnyKeyOrCyl)
        {
            // ------------
            var dictDefault = DbP_Cluster.Cus_Feature;

            // list key
            // list cylinder
            foreach (var featureList in new MyList<MyFeatureList>(m_Dict_Key.p_List, m_Dict_Cyl.p_List))
            {
                // new
                if (New)
                {
                    // reset all
                    featureList.FeatureSel = null;

                    // now find the default
                    if (dictDefault.TryGetValue(featureList.Var.m_VarNo, out var defaultOptNo))
                        featureList.FeatureSel = featureList.ListFeature.FirstOrDefault(x => x.m_opt.m_OptNo == defaultOptNo);

                    // might not exist : PRECODING=F001 : F001 does not seem to be allowed
                    if (featureList.FeatureSel == null)
                        featureList.FeatureSel = new MyFeature(featureList.Var, "", MyOpt.Feature_Default);
                }
                else if (featureList.FeatureSel.IsDefault)
                {
                    // default : check with global preset
                    featureList.FeatureSel = new MyFeature(featureList.Var, "", 
                        HasAnyKeyOrCyl
                        ? MyOpt.Feature_Default_Keep 
                        : MyOpt.Feature_Default);
                }
            }
        }

        // ------------
        private string ToString(Mode mode)
        {
            // no key not cyl?
            if (!HasKey && !HasCyl)
                return string.Empty;

            // ------------
            char delSep;
            // Database modes join with ';', keyword mode with ','.
            if (mode == Mode.ToDB || mode == Mode.ToDB_AddGlobalPreset)
                delSep = DelVarOpt1;
            else if (mode == Mode.ToKWDSpecFunc)
                delSep = DelSpecFunc1;
            else
            {
                // Any parse mode passed here gives an empty string.
                MyEnvironment.ShowDebugMsgBox();
                return string.Empty;
            }

            // ------------
            var dictDefault = DbP_Cluster.Cus_Feature;

            // -------------
            var sb = new System.Text.StringBuilder();

            // list key
            // list cylinder
            foreach (var featureList in new MyList<MyFeatureList>(m_Dict_Key.p_List, m_Dict_Cyl.p_List))
            {
                // get feature
                var feature = featureList.FeatureSel;

                // if its factory default
                if (featureList.FeatureSel.IsDefault)
                {
                    // if factory default, not to save the default consider again preset.                
                    // if it is not factory default but default... still save
                    if (mode != Mode.ToDB_AddGlobalPreset || !dictDefault.TryGetValue(featureList.Var.m_VarNo, out var defaultOptNo)) continue;

                    // ok use the preset opt
                    var defaultOpt = featureList.ListFeature.FirstOrDefault(x => x.m_opt.m_OptNo == defaultOptNo);
                    // A default selection is written only in AddGlobalPreset mode, and only when
                    // the preset option exists among this variable's options and is not a spec
                    // feature. Otherwise the variable is left out, and a later FromDB parse leaves
                    // it on Feature_Default.
                    if (defaultOpt == null || defaultOpt.IsSpecFeature) continue;

                    // ok
                    feature = defaultOpt;
                }

                // delSep
                if (mode == Mode.ToDB || mode == Mode.ToDB_AddGlobalPreset)
                {
                    // only variable&opt
                }
                else if (mode == Mode.ToKWDSpecFunc)
                {
                    // only if SPECIFIC FUNCTION EXIST
                    if (!feature.IsSpecFeature) continue;
                }
                else
                {
                    // Modes other than the three output modes already returned above.
                    MyEnvironment.ShowDebugMsgBox();
                    continue;
                }

                // 057=057;Q0 SPEC   ===> 057=057;SPEC
                var featureName = mode == Mode.ToKWDSpecFunc ? feature.m_spec_func : $"{featureList.Var.m_VarNo}{DelVarOpt2}{feature.m_opt.m_OptNo}";

                // __
                if (sb.Length > 0)
                    sb.Append(delSep);
                // The separator goes only between entries, so skipped variables leave no empty
                // slot. For example, two kept selections give "057=F001;058=F002".
                sb.Append(featureName);
            }

            // -------
            return sb.ToString();
        }

        // ------------
        public string ToString_DB() => ToString(Mode.ToDB);
        // ------------
        public string ToString_DB_AddGlobalPreset() => ToString(Mode.ToDB_AddGlobalPreset);
        // -------------
        public string ToString_KWDSpecFunc() => ToString(Mode.ToKWDSpecFunc);

        // -----------------------------
        public bool TryGetFeatureListByIndex(bool isKey, int n, out MyFeatureList featureList)
        {
            // try to get selected feature list
            var dict = GetDict(isKey);

            // n th feature
            if (n >= 0 && n < dict.p_List.Count)
            {
                // The index follows p_List order of the chosen dictionary.
                featureList = dict.p_List[n];
                return true;
            }

            // nth feature is out of range
            featureList = null;
            // A negative or too-large index gives null and false.
            return false;
        }

        // -----------------------------
        public bool IsFeature(bool isKey, MyVar var, out MyFeatureList featureList) =>
            GetDict(isKey).TryGetValue(var.m_VarNo, out featureList);

        // -----------------------------
        public bool IsFeature(bool isKey, MyVar var) => IsFeature(isKey, var, out _);

        // -----------------------------
        // IN & OUT
        public bool Fix_ByRec(MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec)
        {
            // A protected record is never changed.
            if (DbM.IsProtected_Rec(rec)) return false;
            
            // -----------
            if (!(rec is IMyRecMain_KeyOrCyl recKeyOrCyl)) 
            {
                // Only key or cylinder records carry an article to fix.
                MyEnvironment.ShowDebugMsgBox();
                return false;
            }

            // -----------
            if (string.IsNullOrWhiteSpace(recKeyOrCyl.p_Article)) return false;

            // ---------
            var artItem = MyArtItem.New_ByRec(rec);
            // With forceFix false, only spec feature selections and Feature_Default_Reset can
            // change the article. The record is rewritten only when something changed.
            var b = Fix_ByArtItem(false, artItem);
            // save after fix
            if (b) recKeyOrCyl.p_Article = artItem.Format_ForDB();

            // ----------
            return b;
        }

        // -----------------------------
        // IN & OUT
        public bool Fix_ByArtItem(bool forceFix, MyArtItem artItem)
        {
            // bad key?
            if (artItem.ArtType != ArtType.Article) return false;
            
            // ---------
            var fi = GetDict(artItem.IsKey);
            // Becomes true once any option is changed, and stays true for the return value.
            var b = false;

            // loop through all the variables with features-info
            // and check if can fix on default
            foreach(var featureList in fi.p_List)
            {
                // cannot find the variable in the default opt
                if (!artItem.Art.GetDict_VarOpt(artItem.Loc.m_ID).TryGetValue(featureList.Var.m_VarNo, out var varOpt)) varOpt = null;

                // Stays null when the article has no option set for this variable at its location.
                // Feature_Default and Feature_Default_Keep also leave it null unless forceFix
                // applies.
                MyOpt fixOpt = null;
                // A selected option is used only if the variable's allowed options contain it.
                // Reset falls back to the variable's default option.
                if (varOpt != null)
                {
                    // VALID SPECIFIC FEATURE: ignore what is stored
                    if ((featureList.FeatureSel.IsSpecFeature || forceFix) && varOpt.m_List_Opt.Contains(featureList.FeatureSel.m_opt))
                        fixOpt = featureList.FeatureSel.m_opt;
                    else if(featureList.FeatureSel.m_opt == MyOpt.Feature_Default_Reset)
                        fixOpt = varOpt.m_DefOpt;
                }

                // fix the option
                if (fixOpt != null && artItem.TryGet_VarOptItem(featureList.Var.m_VarNo, out var varOptGra) && varOptGra.OptNo != fixOpt.m_OptNo)
                {
                    // Only an existing item whose option number differs is changed, so applying
                    // the same fix twice reports no change the second time.
                    varOptGra.Opt = fixOpt;
                    b = true;
                }
            }

            // return if there is any change
            return b;
        }
    }
}
