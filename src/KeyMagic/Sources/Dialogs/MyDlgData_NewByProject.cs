/*
 * Creates a new project file from an existing one. The source defaults to the open project if it
 * is not temporary. Save validates both paths and closes any open project. It then either copies
 * the whole file and opens it, or builds a fresh project from a temporary copy. For the fresh
 * project it opens the copy, reads the system and user templates, closes the copy and creates the
 * new file with those templates. The temporary copy is closed and deleted whatever the outcome.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlgData_NewByProject
    {
        public MyDlgData_NewByProject()
        {
            p_SourceFileName = DbM_Cluster.M.m_IsOpen && !DbM_Cluster.M.m_IsTemp ? DbM_Cluster.M.m_FileName : string.Empty;
            p_FileName = string.Empty;
            p_CopyRecords = false;
        }

        public string p_SourceFileName { get; set; }

        public string p_FileName { get; set; }

        public bool p_CopyRecords { get; set; }

        public bool Save(IWin32Window Owner)
        {
            if (string.IsNullOrWhiteSpace(p_SourceFileName) || !File.Exists(p_SourceFileName))
            {
                MessageBox.Show(Owner, MyCult.GetStr(StrID.ExistingProject), MyCult.GetStr(StrID.Error), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Comparing full paths without regard to case catches a target that is the source file
            // written another way, such as a relative path.
            if (string.IsNullOrWhiteSpace(p_FileName) || string.Equals(Path.GetFullPath(p_FileName), Path.GetFullPath(p_SourceFileName), StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show(Owner, MyCult.GetStr(StrID.NewProject), MyCult.GetStr(StrID.Error), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (DbM_Cluster.M.m_IsOpen)
            {
                // Closing can leave the project open, so it is checked again and Save gives up if
                // so.
                MyMainAction.OnAction(MainAction.ProjectClose);
                if (DbM_Cluster.M.m_IsOpen)
                {
                    return false;
                }
            }

            if (p_CopyRecords)
            {
                // An existing target file is overwritten.
                File.Copy(p_SourceFileName, p_FileName, true);
                MyMainAction.OnAction(MainAction.ProjectOpen_ByFile, p_FileName);
                return true;
            }

            MyDbResult Res;
            string ResFileName = p_SourceFileName;
            // The exclusive open runs on a temporary copy, so the source file itself is never
            // opened.
            string TempFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                using (Program.MainForm.NewWait(250, MyCult.GetStr_Dots(StrID.NewProj_Creating)))
                {
                    File.Copy(p_SourceFileName, TempFileName, true);
                    Res = DbM_Cluster.M.Open_ExclusiveReadWrite(TempFileName);
                    if (Res.m_Result == DbResult.OK)
                    {
                        // Both templates are read before Close because they come from the open
                        // temporary database.
                        object AllUser_Template = DbM_Cluster.M.p_Rec_System.p_Container.p_Template;
                        MyCont_User_Template User_Template = DbM_Cluster.M.p_Rec_User.p_Container.p_Template;
                        DbM_Cluster.M.Close();

                        // ResFileName names the file an error refers to: the source up to this
                        // point, the new file from here on.
                        ResFileName = p_FileName;
                        Res = DbM_Cluster.M.CreateAndOpen_ExclusiveReadWrite(p_FileName, AllUser_Template, User_Template);
                        if (Res.m_Result == DbResult.OK)
                        {
                            DbM_Cluster.M.m_IsTemp = false;
                            MyMainAction.On_Open_Success();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Res = new MyDbResult(DbResult.Err, ex);
            }
            finally
            {
                // Only the temporary database is closed here. A newly created project stays open.
                if (DbM_Cluster.M.m_IsOpen && DbM_Cluster.M.m_FileName == TempFileName)
                {
                    DbM_Cluster.M.Close();
                }
                if (File.Exists(TempFileName))
                {
                    File.Delete(TempFileName);
                }
            }

            if (Res.m_Result != DbResult.OK)
            {
                MyMainAction.On_Open_DbResult(Res, ResFileName);
            }
            // True is returned even after a reported open error. False comes only from a failed
            // path check or a project that stayed open.
            return true;
        }
    }
}
