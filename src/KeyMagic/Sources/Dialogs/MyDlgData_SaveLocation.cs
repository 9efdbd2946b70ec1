/*
 * Backs a dialog for two save locations, program settings and backups, shown as a grid of two rows
 * and three columns. Load builds the grid, and each row reads its current and default folder from
 * DbU_Cluster when it is constructed. Edits go through SetPath, which stores an empty string
 * whenever the choice is the default. Save writes each row back in order and stops at the first
 * row that fails. For the program settings row, a change of folder also copies the settings file
 * from the old folder to the new one.
 */
using CL = CommonClasses;
using CC = CommonControls;
using DB = KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlgData_SaveLocation : System.IDisposable
    {
        /// <summary>
        /// Set by Load; Save enumerates its rows, so Load must run first.
        /// </summary>
        public CC.MyGridData m_GridData;

        public MyDlgData_SaveLocation() : base()
        {
        }

        public void Load()
        {
            var rows = new CL.MyList<CC.MyGridRowBase>() { new MyGridRow_SaveLoc(this, SaveLoc_RowID.ProgSett_Custom, PathIndex.CommonUserData)
                                                         , new MyGridRow_SaveLoc(this, SaveLoc_RowID.Backup, PathIndex.Backup)};
            var cols = new CL.MyList<CC.MyGridColumnBase>() { new MyGridCol_SaveLoc(SaveLoc_ColID.Desc)
                                                            , new MyGridCol_SaveLoc(SaveLoc_ColID.Path)
                                                            , new MyGridCol_SaveLoc(SaveLoc_ColID.File) };
            m_GridData = new CC.MyGridData(rows, cols);
        }

        /// <summary>
        /// Rows are saved in Load order, so if the program settings copy fails, false is returned
        /// before the backup path is written.
        /// </summary>
        public bool Save(MyForm form)
        {
            foreach (MyGridRow_SaveLoc row in m_GridData.p_Rows)
            {
                if (!row.Save(form))
                {
                    return false;
                }
            }
            return true;
        }

        public void Dispose()
        {
        }
    }

    public class MyGridCol_SaveLoc : CC.MyGridColumnBase
    {
        public SaveLoc_ColID m_ColID;

        public MyGridCol_SaveLoc(SaveLoc_ColID ColID) : base()
        {
            m_ColID = ColID;
        }

        public override string p_Text
        {
            // Maps the column ID to its localized header; an unmatched ID passes "?" to
            // GetStr_Obj.
            get { object Text = "?"; switch (m_ColID) { case SaveLoc_ColID.Desc: Text = StrID.Desc; break; case SaveLoc_ColID.File: Text = StrID.File; break; case SaveLoc_ColID.Path: Text = StrID.SaveLocation; break; } return MyCult.GetStr_Obj(Text); }
        }
    }

    public class MyGridRow_SaveLoc : CC.MyGridRowBase
    {
        private MyDlgData_SaveLocation m_Data;
        public SaveLoc_RowID m_RowID;
        public string m_path_default;
        /// <summary>
        /// Folder at construction time; Save uses it as the source of the settings file copy.
        /// </summary>
        public string m_path_old;
        /// <summary>
        /// The edited folder; an empty value means the default location.
        /// </summary>
        public string m_path;
        public PathIndex m_path_index;

        public MyGridRow_SaveLoc(MyDlgData_SaveLocation Data, SaveLoc_RowID RowID, PathIndex path_index) : base()
        {
            m_Data = Data;
            m_RowID = RowID;
            m_path_index = path_index;
            m_path = m_path_old = DB.DbU_Cluster.GetPath(path_index);
            m_path_default = DB.DbU_Cluster.GetPath_Default(path_index);
        }

        public override CC.MyCellInfo GetCellInfo(object o, params object[] p)
        {
            var col = o as MyGridCol_SaveLoc;
            var Text = "?";
            // Both Path cells go through GetPath_Force, so the grid shows the default folder
            // rather than a blank when the default is in use.
            switch (m_RowID)
            {
                case SaveLoc_RowID.ProgSett_Custom:
                    switch (col.m_ColID)
                    {
                        case SaveLoc_ColID.Desc:
                            Text = MyCult.GetStr(StrID.ProgSett);
                            break;

                        case SaveLoc_ColID.File:
                            Text = DB.DbP_Cluster.Cus_GetFileName();
                            break;

                        case SaveLoc_ColID.Path:
                            Text = GetPath_Force();
                            break;
                    }
                    break;

                case SaveLoc_RowID.Backup:
                    switch (col.m_ColID)
                    {
                        case SaveLoc_ColID.Desc:
                            Text = MyCult.GetStr(StrID.Backup);
                            break;

                        case SaveLoc_ColID.File:
                            // The backup row's file column shows the backup file name formatted
                            // from two localized strings.
                            Text = global::KeyMagic.Sources.DataBase.DbU_Cluster.FormatFileName_Backup(MyCult.GetStr(StrID.BackupStr1), MyCult.GetStr(StrID.BackupStr2));
                            break;

                        case SaveLoc_ColID.Path:
                            Text = GetPath_Force();
                            break;
                    }
                    break;
            }
            return new CC.MyCellInfo(Text);
        }

        private string GetPath(bool empty_allowed)
        {
            switch (m_RowID)
            {
                case SaveLoc_RowID.ProgSett_Custom:
                case SaveLoc_RowID.Backup:
                    // A blank path and a path equal to the default both count as default: the
                    // caller gets an empty string or, when empty is not allowed, the default
                    // folder itself.
                    if (string.IsNullOrWhiteSpace(m_path) || (NormalizePath(m_path) == NormalizePath(m_path_default)))
                    {
                        return empty_allowed ? string.Empty : m_path_default;
                    }
                    return m_path;

                default:
                    CL.MyEnvironment.ShowDebugMsgBox();
                    return string.Empty;
            }
        }

        public string GetPath_EmptyAllowed()
        {
            return GetPath(true);
        }

        public string GetPath_Force()
        {
            return GetPath(false);
        }

        private string NormalizePath(string path)
        {
            try
            {
                // Comparison ignores case only for folders that exist: "C:\Data" and "c:\DATA"
                // normalize equal when the folder exists, while a missing folder is compared
                // exactly as typed. Any exception from the check is swallowed and the path is
                // returned unchanged.
                if (System.IO.Directory.Exists(path))
                {
                    return path.ToUpperInvariant();
                }
            }
            catch
            {
            }
            return path;
        }

        public void SetPath(string path)
        {
            switch (m_RowID)
            {
                case SaveLoc_RowID.ProgSett_Custom:
                case SaveLoc_RowID.Backup:
                    // Only an existing folder that differs from the default is kept; choosing the
                    // default, a blank or a missing folder all store empty, so the default is
                    // never saved explicitly.
                    if (!string.IsNullOrWhiteSpace(path) && System.IO.Directory.Exists(path) && NormalizePath(path) != NormalizePath(m_path_default))
                    {
                        m_path = path;
                    }
                    else
                    {
                        m_path = string.Empty;
                    }
                    break;

                default:
                    CL.MyEnvironment.ShowDebugMsgBox();
                    break;
            }
        }

        public bool Save(MyForm form)
        {
            switch (m_RowID)
            {
                case SaveLoc_RowID.ProgSett_Custom:
                    DB.DbU_Cluster.SetPath(PathIndex.CommonUserData, m_path);
                    var old_path = m_path_old;
                    // An empty m_path stands for the default folder, so going back from a custom
                    // location copies the file back to the default.
                    var new_path = string.IsNullOrWhiteSpace(m_path) ? m_path_default : m_path;
                    if (NormalizePath(old_path) != NormalizePath(new_path))
                    {
                        try
                        {
                            // A copy error is shown as a warning and returns false, which stops
                            // the dialog's Save loop.
                            DB.DbP_Cluster.Cus_CopyFile(old_path, new_path);
                        }
                        catch (System.Exception ex)
                        {
                            MyDlg_MsgBoxTiny.ShowDlg_WarningBeep(form, ex.Message);
                            return false;
                        }
                    }
                    break;

                case SaveLoc_RowID.Backup:
                    // The backup row only records the path; no files are moved.
                    DB.DbU_Cluster.SetPath(PathIndex.Backup, m_path);
                    break;

                default:
                    CL.MyEnvironment.ShowDebugMsgBox();
                    break;
            }
            return true;
        }
    }
}
