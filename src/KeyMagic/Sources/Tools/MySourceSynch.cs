/*
 * Brings local copies of shared source files up to date from master source trees. It looks at each
 * subfolder of the product's Sources\Extern folder and maps the subfolder's name to a master
 * folder. Files are matched across all subfolders by upper-cased file name alone. Local files
 * whose master copy was written later are listed, and after a Yes they are overwritten. Returns
 * true after a duplicate name, a missing master file, an exception or a finished copy, and false
 * when nothing is out of date or the user answers No.
 */
namespace KeyMagic.Sources.Tools
{
    using CommonClasses;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;

    public class MySourceSynch
    {
        public static bool Synch(string ProductPath)
        {
            try
            {
                // Local file name to local path; keys are upper-cased so matching ignores case and
                // subfolder.
                MyDictionary<string, string> Files = new MyDictionary<string, string>();
                // Upper-cased file name to master path, holding only names that also exist
                // locally.
                MyDictionary<string, string> MasterFiles = new MyDictionary<string, string>();
                MyDictionary<string, string> FilesToSynch = new MyDictionary<string, string>();
                if (Directory.Exists(Path.Combine(ProductPath, @"Sources\Extern\")))
                    foreach (string ExternPath in Directory.EnumerateDirectories(ProductPath, @"Sources\Extern\"))
                    {
                        string ExternName = Path.GetFileName(ExternPath);
                        string MasterPath = null;
                        switch (ExternName)
                        {
                            case "KeyMagic": MasterPath = Path.Combine(MyDirectory.FindHighestVersionSubFolder(@"C:\Users\devuser\Documents\Velridor\Solutions\V300\"), @"KeyMagic\Sources"); break;
                            case "Article": MasterPath = @"C:\Users\devuser\Documents\Velridor\Solutions\ArticleNew\Sources"; break;
                            case "Builder": MasterPath = @"C:\Users\devuser\Documents\Velridor\Solutions\BuilderNew\Sources"; break;
                            // An unmapped subfolder is reported, then skipped, and the loop goes
                            // on.
                            default: MessageBox.Show($"Not in Synch: {ExternName}", "SourceSynch", MessageBoxButtons.OK); break;
                        }
                        if (MasterPath != null)
                        {
                            foreach (string Path in Directory.EnumerateFiles(ExternPath, "*.*", SearchOption.AllDirectories))
                            {
                                string FileName = System.IO.Path.GetFileName(Path).ToUpper();
                                // Two local files with the same name in different subfolders
                                // cannot be told apart by name, so the whole run stops.
                                if (Files.ContainsKey(FileName))
                                {
                                    MessageBox.Show($"File dupplicate: {FileName}", "SourceSynch", MessageBoxButtons.OK);
                                    return true;
                                }
                                Files.Add(FileName, Path);
                            }
                            string ExternPath2 = System.IO.Path.Combine(MasterPath, "Extern");
                            foreach (string Path in Directory.EnumerateFiles(MasterPath, "*.*", SearchOption.AllDirectories))
                            {
                                string FileName = System.IO.Path.GetFileName(Path).ToUpper();
                                // Files under the master's own Extern folder are skipped, so only
                                // its primary copy of a file is matched.
                                if (!Path.StartsWith(ExternPath2, StringComparison.CurrentCultureIgnoreCase) && Files.ContainsKey(FileName))
                                {
                                    if (MasterFiles.ContainsKey(FileName))
                                    {
                                        MessageBox.Show($"File dupplicate: {FileName}", "SourceSynch", MessageBoxButtons.OK);
                                        return true;
                                    }
                                    MasterFiles.Add(FileName.ToUpper(), Path);
                                }
                            }
                        }
                    }
                // Every local file must have a master copy; the first one without a master ends
                // the run before anything is copied.
                foreach (KeyValuePair<string, string> KvP in Files)
                {
                    if (!MasterFiles.ContainsKey(KvP.Key))
                    {
                        MessageBox.Show($"File not found: {KvP.Key}", "SourceSynch", MessageBoxButtons.OK);
                        return true;
                    }
                    FileInfo fi = new FileInfo(KvP.Value);
                    FileInfo fiMaster = new FileInfo(MasterFiles[KvP.Key]);
                    // Strictly older only, so equal timestamps or a newer local file are left
                    // alone.
                    if (fi.LastWriteTime < fiMaster.LastWriteTime)
                        FilesToSynch.Add(KvP.Key, MasterFiles[KvP.Key]);
                }
                if (FilesToSynch.Count > 0)
                {
                    // Lists at most 20 names: with 25 files the dialog shows 20 names followed by
                    // "...".
                    string Query = $"{FilesToSynch.Count} File(s) to synch\n";
                    int iMax = 0;
                    foreach (string f in FilesToSynch.Keys)
                    {
                        Query += $"\n{f}";
                        iMax++;
                        if (iMax >= 20)
                            break;
                    }
                    if (iMax < FilesToSynch.Count)
                        Query += "\n...";
                    if (MessageBox.Show(Query, "SourceSynch", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        foreach (KeyValuePair<string, string> KvP in FilesToSynch)
                            File.Copy(KvP.Value, Files[KvP.Key], true);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SourceSynch", MessageBoxButtons.OK);
                return true;
            }
            return false;
        }
    }
}
