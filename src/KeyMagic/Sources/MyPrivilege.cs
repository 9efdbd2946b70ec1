/*
 * Answers permission questions for the logged-in user. Most properties map one user right to a
 * yes/no answer through _HasUserRight. CanDeleteRec, CanEditRec and CanAddOrRem combine these
 * answers by table or layout. p_IsAdministrator alone reads DbP_Cluster instead of the user's
 * privilege container. Msg and ShowMsg give the warning that callers show when an action is
 * refused.
 */
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.Sources
{
    public static class MyPrivilege
    {
        /// <summary>
        /// Comes from DbP_Cluster's login state, not from the user-right check behind
        /// p_HasAdministrationRights.
        /// </summary>
        public static bool p_IsAdministrator
        {
            get
            {
                return DbP_Cluster.User_LoggedIn_IsAdmin;
            }
        }

        /// <summary>
        /// Static initializer: evaluated once when the class is first used, and later reads return
        /// that same string.
        /// </summary>
        public static string Msg = MyCult.GetStr(StrID.Msg_NoPriv);


        /// <summary>
        /// Returns false when no user record is loaded, so then every right-based property here is
        /// false instead of throwing.
        /// </summary>
        static bool _HasUserRight(UserRightID ur)
        {
            return DbM_Cluster.M.p_Rec_User != null          // Diese Abfragen muss ich machen, da die Exportierer die Rechte abfragen 
                   && DbM_Cluster.M.p_Rec_User.p_Container.p_Privilege.HasUserRight(ur);
        }

        public static bool p_CreateKeyJour
        {
            get
            {
                return _HasUserRight(UserRightID.CreateKeyJour);
            }
        }

        public static bool p_CreateCylJour
        {
            get
            {
                return _HasUserRight(UserRightID.CreateCylJour);
            }
        }

        public static bool p_CreateOrdJour
        {
            get
            {
                return _HasUserRight(UserRightID.CreateOrdJour);
            }
        }

        public static bool p_CanChg_KeyStat
        {
            get
            {
                // Key status accepts Planer or Administration, while cylinder and order status
                // below accept Planer only.
                return _HasUserRight(UserRightID.Planer) || _HasUserRight(UserRightID.Administration);
            }
        }

        public static bool p_CanChg_CylStat
        {
            get
            {
                return _HasUserRight(UserRightID.Planer);
            }
        }

        public static bool p_CanChg_OrdStat
        {
            get
            {
                return _HasUserRight(UserRightID.Planer);
            }
        }

        public static bool p_CanChg_Epos
        {
            get
            {
                return _HasUserRight(UserRightID.Planer);
            }
        }

        public static bool p_CanPrint
        {
            get
            {
                return _HasUserRight(UserRightID.Print);
            }
        }

        public static bool p_CanChg_AllUser_Address
        {
            get
            {
                return _HasUserRight(UserRightID.Proj_AllUser_Address);
            }
        }

        public static bool p_CanChg_AllUser_Docu
        {
            get
            {
                return _HasUserRight(UserRightID.Proj_AllUser_Docu);
            }
        }

        public static bool p_CanChg_AllUser_FldDesc
        {
            get
            {
                return _HasUserRight(UserRightID.Proj_AllUser_FldDesc);
            }
        }

        public static bool p_CanChg_AllUser_StatusDesc
        {
            get
            {
                return _HasUserRight(UserRightID.Proj_AllUser_StatusDesc);
            }
        }

        public static bool p_HasAdministrationRights
        {
            get
            {
                return _HasUserRight(UserRightID.Administration);
            }
        }


        public static bool p_HasPlanerRights
        {
            get
            {
                return _HasUserRight(UserRightID.Planer);
            }
        }


        public static bool p_CanChg_Matrix
        {
            get
            {
                return _HasUserRight(UserRightID.Planer);
            }
        }

        public static bool p_CanDel_Jour
        {
            get
            {
                return _HasUserRight(UserRightID.DeleteJour);
            }
        }

        public static bool p_CanEdit_KeyLink
        {
            get
            {
                return _HasUserRight(UserRightID.Planer);
            }
        }

        /// <summary>
        /// Person is tested first; journal tables need the DeleteJour right, and every other table
        /// needs Planer.
        /// </summary>
        public static bool CanDeleteRec(MyTblMain_Module Tbl)
        {
            if (Tbl.p_TblID == TblID_Main.Person) // zuerst einmal !!!!(für USER!)
            {
                return p_HasPlanerRights || p_HasAdministrationRights;
            }
            else if (Tbl.p_IsJour)
            {
                return p_CanDel_Jour;
            }
            else
            {
                return p_HasPlanerRights;   // USER kann nicht öffnen, da er im Profil nicht sieht
            }
        }

        public static bool CanEditRec(MyTblMain_Module Tbl)
        {
            // Person and journal tables accept Planer or Administration; every other table accepts
            // Planer only.
            if ((Tbl.p_TblID == TblID_Main.Person) || Tbl.p_IsJour)
            {
                return p_HasPlanerRights || p_HasAdministrationRights;
            }
            else
            {
                return p_HasPlanerRights;
            }
        }

        /// <summary>
        /// The three key/person layouts follow p_CanChg_KeyStat, so Administration is enough for
        /// them; every other layout needs Planer.
        /// </summary>
        public static bool CanAddOrRem(LayoutID LayID)
        {
            switch (LayID)
            {
                case LayoutID.LockSys_Key_Person:
                case LayoutID.Key_Person:
                case LayoutID.Person_Key:
                    return p_CanChg_KeyStat;

                default:
                    return p_HasPlanerRights;
            }
        }

        public static void ShowMsg()
        {
            // Shows Msg as a warning owned by the main form, titled with the Privilege string,
            // with only an OK button.
            MyDlg_MsgBox.ShowDlg_Warning(Program.MainForm, MyCult.GetStr(StrID.Privilege), Msg, MessageBoxOpt.BtnInfo_OK);
        }
    }
}
