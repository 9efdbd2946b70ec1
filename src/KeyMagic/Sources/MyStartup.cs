/*
 * Runs the program's startup as a fixed set of pluggable items, and tracks for each item which
 * data file version the web server offers and which one is installed locally. The MyStartup
 * constructor loads the config, builds every item and indexes them by item type and by file type.
 * It then starts a background read of the server index, which fills each item's source version
 * info. DoWork must be called afterwards on that single instance. It runs main-thread step 1
 * workers, waits for the index, starts background workers that compare source and destination and
 * download files, waits for them, then runs step 2, timer and cleanup work. Per-item update state
 * lives in MyUpdateInfo and is read and written under a lock on that same object.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Forms_and_Controls;
using KeyMagic.Types;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Holds the single startup instance that the static helpers reach through Instance. The
    /// Stopwatch started in the constructor is the clock for the step 2 deadline.
    /// </summary>
    public class MyStartup
    {
        #region [private] Fields
        /// <summary>
        /// Lookup by item type, which is what DoWork and the static TryGetItem(StartupItemType) use
        /// to reach every item.
        /// </summary>
        private MyDictionary<StartupItemType, MyStartupItem> dictStartupItem1;
        /// <summary>
        /// Groups items that share a FileType. For example, ReleaseNotesDE and ReleaseNotesLatestDE
        /// both report FileType.ReleaseNotesDE, so they land in the same set, and one index line
        /// updates both.
        /// </summary>
        private MyDictionary<FileType, MyHashSet<MyStartupItem>> dictStartupItem2;
        /// <summary>
        /// Started in the constructor, so ElapsedMilliseconds counts from construction and is only
        /// used to compute the remaining wait in step 2.
        /// </summary>
        private Stopwatch sw;
        /// <summary>
        /// Started at the end of the constructor and awaited in the first DoWork step with a 15
        /// second limit.
        /// </summary>
        private Task taskRefreshIndexItems;
        /// <summary>
        /// Filled by MyPath.LoadConfig; a non-blank value makes DoWork throw before any step runs.
        /// </summary>
        internal string LoadConfigErrorMsg;
        #endregion
        #region [public] [Constructor]      
        public MyStartup()
        {
            sw = new Stopwatch();
            sw.Start();

            // Assigned first so the static TryGetItem, SetCheckTime and GetUpdInfo resolve to this
            // object. The index task that relies on them is only started at the end, after both
            // dictionaries are filled.
            Instance = this;
            // The error is kept rather than thrown here, so construction completes; DoWork reports
            // it under the "Config.txt" category.
            LoadConfigErrorMsg = MyPath.LoadConfig();

            // Each item's base constructor creates its MyUpdateInfo from the item's Type. Help and
            // ReleaseNotes are one class configured per language. Each release-note language
            // appears twice, full and latest, each passing the other's type as its second
            // argument.
            MyStartupItem[] startupItemLi = new MyStartupItem[]
            {
                //important: this item must be in main thread and the first in this list, since next items may use these directories
                new MyStartupItem_CheckEnvironment(),

                //important: this item must be in main thread and the second in this list, since next items may use these directories
                new MyStartupItem_InitStep1(),

                new MyStartupItem_Article(),

                new MyStartupItem_License(),

                new MyStartupItem_AppData(),

                new MyStartupItem_Helpkwd(),

                new MyStartupItem_Help(StartupItemType.HelpDE, FileType.HelpDE, MyPath.Prefix_HelpDE),
                new MyStartupItem_Help(StartupItemType.HelpFR, FileType.HelpFR, MyPath.Prefix_HelpFR),
                new MyStartupItem_Help(StartupItemType.HelpIT, FileType.HelpIT, MyPath.Prefix_HelpIT),
                new MyStartupItem_Help(StartupItemType.HelpEN, FileType.HelpEN, MyPath.Prefix_HelpEN),

                new MyStartupItem_ReleaseNotes(StartupItemType.ReleaseNotesDE,  StartupItemType.ReleaseNotesLatestDE, FileType.ReleaseNotesDE, MyPath.Prefix_ReleaseNotesDE),
                new MyStartupItem_ReleaseNotes(StartupItemType.ReleaseNotesFR,  StartupItemType.ReleaseNotesLatestFR, FileType.ReleaseNotesFR, MyPath.Prefix_ReleaseNotesFR),
                new MyStartupItem_ReleaseNotes(StartupItemType.ReleaseNotesIT,  StartupItemType.ReleaseNotesLatestIT, FileType.ReleaseNotesIT, MyPath.Prefix_ReleaseNotesIT),
                new MyStartupItem_ReleaseNotes(StartupItemType.ReleaseNotesEN,  StartupItemType.ReleaseNotesLatestEN, FileType.ReleaseNotesEN, MyPath.Prefix_ReleaseNotesEN),

                new MyStartupItem_ReleaseNotes(StartupItemType.ReleaseNotesLatestDE,  StartupItemType.ReleaseNotesDE, FileType.ReleaseNotesDE, MyPath.Prefix_ReleaseNotesDE),
                new MyStartupItem_ReleaseNotes(StartupItemType.ReleaseNotesLatestFR,  StartupItemType.ReleaseNotesFR, FileType.ReleaseNotesFR, MyPath.Prefix_ReleaseNotesFR),
                new MyStartupItem_ReleaseNotes(StartupItemType.ReleaseNotesLatestIT,  StartupItemType.ReleaseNotesIT, FileType.ReleaseNotesIT, MyPath.Prefix_ReleaseNotesIT),
                new MyStartupItem_ReleaseNotes(StartupItemType.ReleaseNotesLatestEN,  StartupItemType.ReleaseNotesEN, FileType.ReleaseNotesEN, MyPath.Prefix_ReleaseNotesEN),

                new MyStartupItem_WndUserData(),

                new MyStartupItem_CustData(),

                new MyStartupItem_InitStep2(),

                new MyStartupItem_DataBackup(),

                new MyStartupItem_Setup(),

                new MyStartupItem_Setup_User()
            };

            dictStartupItem1 = new MyDictionary<StartupItemType, MyStartupItem>();
            dictStartupItem2 = new MyDictionary<FileType, MyHashSet<MyStartupItem>>();
            foreach (MyStartupItem item in startupItemLi)
            {
                // The item's Type is the key, so each item in the list needs its own Type value.
                dictStartupItem1.Add(item.Type, item);

                // Items with FileType.Unknown are left out of the file-type lookup, so the server
                // index never updates their source info.
                if (item.FileType != FileType.Unknown)
                {
                    MyHashSet<MyStartupItem> hashItem;
                    if (!dictStartupItem2.TryGetValue(item.FileType, out hashItem))
                    {
                        hashItem = new MyHashSet<MyStartupItem>();
                        dictStartupItem2.Add(item.FileType, hashItem);
                    }
                    hashItem.Add(item);
                }
            }

            // Runs on a pool thread. The null argument means every item of each matching file type
            // is updated, not just a chosen subset.
            taskRefreshIndexItems
                = Task.Run(() => { MyStartupItem.RefreshIndexItems(null); });
        }
        #endregion        
        #region [private] {static} (static) Instance
        private static MyStartup Instance;
        #endregion
        #region [public] (static) Try Get Item
        /// <summary>
        /// Returns false with a null item when no MyStartup has been constructed yet, instead of
        /// throwing.
        /// </summary>
        public static bool TryGetItem(StartupItemType type, out MyStartupItem item)
        {
            if (Instance == null)
            {
                item = null;
                return false;
            }
            return Instance.dictStartupItem1.TryGetValue(type, out item);
        }
        /// <summary>
        /// Same guard as above, for the set of items that share a file type.
        /// </summary>
        public static bool TryGetItem(FileType fileType, out MyHashSet<MyStartupItem> hashItem)
        {
            if (Instance == null)
            {
                hashItem = null;
                return false;
            }
            return Instance.dictStartupItem2.TryGetValue(fileType, out hashItem);
        }
        #endregion
        #region [public] (static) Set Check Time
        /// <summary>
        /// Stamps every item reachable by file type with the current time. Items with
        /// FileType.Unknown are not touched. The lock on UpdInfo matches every other writer of that
        /// object.
        /// </summary>
        public static void SetCheckTime()
        {
            if (Instance == null)
            {
                return;
            }

            foreach (MyHashSet<MyStartupItem> hash in Instance.dictStartupItem2.Values)
            {
                foreach (MyStartupItem startupItem in hash)
                {
                    lock (startupItem.UpdInfo)
                    {
                        //Update query time since messages can depend on it
                        startupItem.UpdInfo.CheckTime = DateTime.Now;
                    }
                }
            }
        }
        #endregion

        #region [public] (static) Get Info
        /// <summary>
        /// Returns a new object built by CloneIt under the item's lock, so callers read it without
        /// holding the lock. An unknown type or missing instance yields a fresh info with CheckTime
        /// MinValue and empty source and destination, whose IsUpdateAvailable is false.
        /// </summary>
        public static MyUpdateInfo GetUpdInfo(StartupItemType type)
        {
            if (!TryGetItem(type, out MyStartupItem startupItem))
            {
                return new MyUpdateInfo(type);
            }
            lock (startupItem.UpdInfo)
            {
                return startupItem.UpdInfo.CloneIt();
            }
        }
        public static bool IsUpdateAvailable(StartupItemType type)
        {
            MyUpdateInfo updInfo = GetUpdInfo(type);
            if (updInfo == null)
            {
                return false;
            }
            return updInfo.IsUpdateAvailable;
        }
        #endregion        
        #region [public] (static) Format Exception Msg
        /// <summary>
        /// Produces the category, a blank line, then the message. For example ("Startup", "Instance
        /// not initialized") gives "Startup\n\nInstance not initialized".
        /// </summary>
        public static string FormatExceptionMsg(string category, string message)
        {
            return string.Format("{0}\n\n{1}", category, message);
        }
        #endregion
        #region [public] (static) Do Work; Terminate
        /// <summary>
        /// Throws if the constructor has not run or if the config failed to load. Otherwise runs
        /// the steps in order on the calling thread; an exception from any step propagates and the
        /// later steps do not run.
        /// </summary>
        public static void DoWork
        (
              KeyMagic.Sources.Forms_and_Controls.SplashForm splashForm
        )
        {
            if (Instance == null)
            {
                throw new Exception(FormatExceptionMsg("Startup", "Instance not initialized"));
            }
            if (!string.IsNullOrWhiteSpace(Instance.LoadConfigErrorMsg))
            {
                throw new Exception(FormatExceptionMsg("Config.txt", Instance.LoadConfigErrorMsg));
            }
            // The order matters: index data must be in place before background workers compare
            // versions, and step 2 must have run before timers and cleanup start.
            Action[] stepLi = new Action[]
            {
                Instance.DoWork_ThreadStep1_And_Wait_ThreadRefreshIndex,
                Instance.Start_ThreadOther,
                Instance.Wait_ThreadOther_And_DoWork_ThreadMain_Step2,
                Instance.Start_Timer,
                Instance.Start_ThreadCleanup
            };
            foreach (Action step in stepLi)
            {
                step();
            }
        }
        /// <summary>
        /// Calls Worker_Terminate on every item flagged for it. Exceptions are swallowed so one
        /// failing item does not stop the calls to the rest.
        /// </summary>
        public static void Terminate()
        {
            if (Instance != null)
            {
                foreach (MyStartupItem item in Instance.dictStartupItem1.Values.Where(x => x.IsFlagSet(StartupFlag.HasWorker_Terminate)))
                {
                    try
                    {
                        item.Worker_Terminate();
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion
        #region [private] Instance code
        /// <summary>
        /// Runs synchronously on the calling thread; an exception from one item skips the remaining
        /// items and aborts DoWork.
        /// </summary>
        public void DoWork_ThreadMain_Step1()
        {
            foreach (MyStartupItem item in dictStartupItem1.Values.Where(x => x.IsFlagSet(StartupFlag.HasWorker_MainThread_Step1)))
            {
                item.Worker_MainThread_Step1();
            }
        }
        /// <summary>
        /// Starts one pool task per flagged item; each task's result is error text, empty on
        /// success. Unflagged items keep TaskOtherWorker null, which step 2 uses to tell the two
        /// kinds apart.
        /// </summary>
        public void Start_ThreadOther()
        {
            foreach (MyStartupItem item in dictStartupItem1.Values.Where(x => x.IsFlagSet(StartupFlag.HasWorker_OtherThread)))
            {
                // Since C# 5 each foreach pass has its own item variable, so each lambda calls the
                // Worker_Other of its own item.
                Func<string> doWork = () => { return item.Worker_Other(); };
                item.TaskOtherWorker = Task.Run(doWork);
            }
        }
        /// <summary>
        /// Step 1 runs before the wait so main-thread setup overlaps with the index download. The
        /// wait finishes before Start_ThreadOther, so Worker_Other sees the UpdItemSrc values
        /// written by RefreshIndexItems.
        /// </summary>
        public void DoWork_ThreadStep1_And_Wait_ThreadRefreshIndex()
        {
            DoWork_ThreadMain_Step1();
            if (taskRefreshIndexItems == null)
            {
                throw new Exception(FormatExceptionMsg("RefreshIndex", "Task not initialized"));
            }
            // Wait returns false after 15000 ms without completion. RefreshIndexItems catches
            // exceptions inside its try block, so in practice only a timeout reaches this check.
            if (!taskRefreshIndexItems.Wait(15000))
            {
                throw new Exception(FormatExceptionMsg("RefreshIndex", "Timeout"));
            }
        }
        /// <summary>
        /// Items without a background task get step 2 immediately, in enumeration order. Items with
        /// one get step 2 on this thread only after their task has completed.
        /// </summary>
        public void Wait_ThreadOther_And_DoWork_ThreadMain_Step2()
        {
            MyList<MyStartupItem> itemLi = new MyList<MyStartupItem>();
            //Collect items running in other threads, run step 2 directly for the rest
            foreach (MyStartupItem item in dictStartupItem1.Values)
            {
                if (item.TaskOtherWorker != null)
                {
                    itemLi.Add(item);
                    continue;
                }
                if (item.IsFlagSet(StartupFlag.HasWorker_MainThread_Step2))
                {
                    item.Worker_MainThread_Step2();
                }
            }

            // A single deadline covers all background workers together, not each one. For example,
            // at 3000 ms elapsed the deadline is 43000 ms.
            long timeoutMsec
                = sw.ElapsedMilliseconds + 40000L;
            while (itemLi.Count > 0)
            {
                //Wait until a child thread is completed or timeout
                Task<string>[] taskLi
                    = itemLi.Select(x => x.TaskOtherWorker).ToArray();
                // Recomputed each pass. With the deadline at 43000 ms and WaitAny returning at
                // 10000 ms, the next pass waits at most 33000 ms. The check for zero or less keeps
                // a negative value out of WaitAny.
                long remMsec = timeoutMsec - sw.ElapsedMilliseconds;
                // WaitAny returns -1 when none of the tasks finished within the given
                // milliseconds.
                if (remMsec <= 0 || Task.WaitAny(taskLi, (int)remMsec) == -1)
                {
                    throw new Exception(FormatExceptionMsg("ThreadOther", "Timeout"));
                }

                //Find first item with fail response (e.g. success could not be achieved after all repeats)
                Task<string> taskFail = taskLi.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.Result));
                if (taskFail != null)
                {
                    throw new Exception(taskFail.Result);
                }

                // Every item whose task has completed gets step 2 and leaves the list; items still
                // running stay for the next WaitAny pass.
                foreach (MyStartupItem item in itemLi.FindAll(x => x.TaskOtherWorker.IsCompleted))
                {
                    if (item.IsFlagSet(StartupFlag.HasWorker_MainThread_Step2))
                    {
                        item.Worker_MainThread_Step2();
                    }
                    //Cleanup
                    itemLi.Remove(item);
                }
            }
        }
        
        /// <summary>
        /// Fire and forget: the tasks are neither stored nor awaited, so DoWork returns without
        /// waiting for cleanup.
        /// </summary>
        private void Start_ThreadCleanup()
        {
            foreach (MyStartupItem item in dictStartupItem1.Values.Where(x => x.IsFlagSet(StartupFlag.HasWorker_Cleanup)))
            {
                Task.Run
                (
                    () => 
                    { 
                        item.Worker_Cleanup(); 
                    }
                );
            }            
        }
        
        /// <summary>
        /// Runs synchronously on the calling thread after step 2. Any task or timer setup is up to
        /// each item's Worker_Timer.
        /// </summary>
        private void Start_Timer()
        {
            foreach (MyStartupItem item in dictStartupItem1.Values.Where(x => x.IsFlagSet(StartupFlag.HasWorker_Timer)))
            {
                item.Worker_Timer();
            }
        }


        #endregion
    }

    /// <summary>
    /// Describes one file candidate: the minimum program version it needs, its own version and its
    /// path. VersEmpty with an empty path means no candidate.
    /// </summary>
    public class MyUpdateItemInfo
    {
        #region [public] [Constructor]    
        public MyUpdateItemInfo()
        {
            VersProgMin = VersEmpty;
            Vers = VersEmpty;
            Path = MyPathRes.NewEmpty();
        }
        #endregion                
        #region [public] Init
        public bool IsValid
        {
            get { return Vers != VersEmpty && !Path.IsEmpty; }
        }
        /// <summary>
        /// The path is cloned, so changing the copy's path does not change this one.
        /// </summary>
        public MyUpdateItemInfo CloneIt()
        {
            return new MyUpdateItemInfo
            {
                VersProgMin = this.VersProgMin,
                Vers = this.Vers,
                Path = this.Path.CloneIt()
            };
        }
        public static Version VersEmpty = new Version(0, 0, 0, 0);
        #endregion
        #region [public] VersProgMin, Vers, Path
        public Version VersProgMin;
        public Version Vers;
        public MyPathRes Path;
        #endregion
    }

    /// <summary>
    /// Pairs the best server candidate (UpdItemSrc) with the local file (UpdItemDest) for one item
    /// type, plus the time of the last index query.
    /// </summary>
    public class MyUpdateInfo
    {
        #region [public] [Constructor]    
        public MyUpdateInfo(StartupItemType type)
        {
            Type = type;
            CheckTime = DateTime.MinValue;
            UpdItemSrc = new MyUpdateItemInfo();
            UpdItemDest = new MyUpdateItemInfo();
        }
        #endregion                
        #region [public] Init
        /// <summary>
        /// The new object holds the same UpdItemSrc and UpdItemDest instances; only the outer
        /// object is new.
        /// </summary>
        public MyUpdateInfo CloneIt()
        {
            return new MyUpdateInfo(Type)
            {
                CheckTime = this.CheckTime,
                UpdItemSrc = this.UpdItemSrc,
                UpdItemDest = this.UpdItemDest
            };
        }
        #endregion
        #region [public] CheckTime, Type, UpdItemSrc, UpdItemDest
        public DateTime CheckTime;
        public StartupItemType Type;
        public MyUpdateItemInfo UpdItemSrc;
        public MyUpdateItemInfo UpdItemDest;
        #endregion                
        #region [public] IsOnError, IsUpdateAvailable
        /// <summary>
        /// With only the default branch, every type reports an error exactly when no valid source
        /// candidate was found.
        /// </summary>
        public bool IsOnError
        {
            get
            {
                switch (Type)
                {
                    default:
                        return !UpdItemSrc.IsValid;
                }
            }
        }

        /// <summary>
        /// Setup and SetupUser compare the source only against the running program's version; other
        /// types need both a valid source and a valid destination.
        /// </summary>
        public bool IsUpdateAvailable
        {
            get
            {
                switch (Type)
                {
                    case StartupItemType.Setup:
                        // A source of 2.1 against a program of 2.0 counts as an update; an equal
                        // version does not.
                        return UpdItemSrc.IsValid && UpdItemSrc.Vers > MyVers.Vers_Exe;
                    case StartupItemType.SetupUser:
                        // Unlike Setup, an equal version also counts here, so a source of 2.0
                        // against a program of 2.0 returns true.
                        return UpdItemSrc.IsValid && UpdItemSrc.Vers >= MyVers.Vers_Exe;
                    default:
                        // Either a higher minimum program version or a higher file version
                        // qualifies. For example, source (1.0, 3.2) against destination (1.0, 3.1)
                        // returns true.
                        return UpdItemSrc.IsValid && UpdItemDest.IsValid && (UpdItemSrc.VersProgMin > UpdItemDest.VersProgMin || UpdItemSrc.Vers > UpdItemDest.Vers);
                }
            }
        }
        #endregion
        #region [public] Disp Path and File
        public string Disp_PathDest
        {
            get { return UpdItemDest.Path.LocalDirectories; }
        }

        public string Disp_FileDest
        {
            get { return UpdItemDest.Path.FileAndExt; }
        }

        /// <summary>
        /// Builds one of three localized texts: query error, update available with the source
        /// version, or already on the newest version.
        /// </summary>
        public string Disp_Update
        {
            get
            {
                if (IsOnError)
                {
                    // MinValue comes from the constructor and means no check time was ever
                    // stamped, so the time is left out of the text.
                    if (CheckTime == DateTime.MinValue)
                    {
                        return MyCult.GetStr_Format("{0}: {1}", StrID.LastQuery, StrID.Msg_Upd6);
                    }
                    return MyCult.GetStr_Format("{0}: {1} - {2}", StrID.LastQuery, CheckTime, StrID.Msg_Upd6);
                }

                if (this.IsUpdateAvailable)
                {
                    return MyCult.GetStr_Format("{0}: {1} - {2} {3}", StrID.LastQuery, CheckTime, UpdItemSrc.Vers.ToString(), StrID.Available);
                }
                return MyCult.GetStr_Format("{0}: {1} - {2}", StrID.LastQuery, CheckTime, StrID.WorkOnNewestVers);
            }
        }
        #endregion
    }

    public class MyIndexItem
    {
        #region [public] [Constructor]
        public MyIndexItem()
        {

        }
        #endregion
        #region [public] Type, CheckTime, PathSrc, FileInfos
        public StartupItemType Type;
        public DateTime CheckTime;
        public string PathSrc;
        public IEnumerable<string> FileInfos;
        #endregion
    }

    /// <summary>
    /// Base for each startup step. A subclass must supply Type and sets Flag to choose which
    /// workers MyStartup calls. The base worker methods throw NotSupportedException, so each
    /// flagged worker, except Worker_Other which has a default, must be overridden.
    /// </summary>
    public abstract class MyStartupItem
    {
        #region [public] [Constructor]
        public MyStartupItem()
        {
            TaskOtherWorker = null;
            // Reads the abstract Type from the base constructor. The overrides shown return
            // constants, so the value is correct before the subclass constructor body runs.
            UpdInfo = new MyUpdateInfo(Type);
        }
        #endregion                

        #region [public] {mandatory} Type, {optional} Flag
        public abstract StartupItemType Type { get; }

        /// <summary>
        /// The default None means no worker runs for the item. Note that
        /// IsFlagSet(StartupFlag.None) is true for any Flag, since a zero mask always matches.
        /// </summary>
        public virtual StartupFlag Flag
        {
            get { return StartupFlag.None; }
        }
        #endregion

        #region [public] UpdInfo, TaskOtherWorker
        /// <summary>
        /// Stays null unless HasWorker_OtherThread is set. Its result is empty on success and error
        /// text otherwise.
        /// </summary>
        public Task<string> TaskOtherWorker;

        /// <summary>
        /// Also serves as the lock object for its own fields, across the index task, background
        /// workers and GetUpdInfo.
        /// </summary>
        public MyUpdateInfo UpdInfo;
        #endregion
        #region [public] (virtual) {optional} FileType
        /// <summary>
        /// Unknown keeps the item out of MyStartup's file-type lookup and so out of index
        /// processing.
        /// </summary>
        public virtual FileType FileType
        {
            get
            {
                return FileType.Unknown;
            }
        }
        #endregion
        #region [public] (virtual) Worker
        public virtual void Worker_MainThread_Step1()
        {
            throw new NotSupportedException();
        }
        public virtual void Worker_MainThread_Step2()
        {
            throw new NotSupportedException();
        }
        public virtual void Worker_Cleanup()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Downloads the server index, parses it line by line, and stores the best matching
        /// candidate as UpdItemSrc on each item of the named file type. A non-null hashOnlyThis
        /// limits updates to those item types.
        /// </summary>
        public static void RefreshIndexItems(MyHashSet<StartupItemType> hashOnlyThis)
        {
            // TryEnter does not wait: a call made while another refresh is running returns at once
            // and changes nothing.
            if (Monitor.TryEnter(refreshIndexLock))
            {
                try
                {
                    //inform all items about new check time
                    MyStartup.SetCheckTime();

                    //Get file
                    _ = MyPath.Get(PathItemID.PathCloud_Customer2, PathItemID.FileCloud_Index);
                    // Any download or parse failure lands in the empty catch, so items keep
                    // whatever source info and check time they already had.
                    string bigStr = MyWeb.Access<string>(WebServerItem.Index, x => x.DownloadToStr(WebServerEncoding.UTF8, x.Path + x.FileName));

                    //Process file
                    foreach (string line in bigStr.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Each line is split on ';' into the file type, the source path, the
                        // suffix and then zero or more file entries.
                        string[] fieldLi = line.Split(new[] { ';' });
                        // Lines with fewer than three fields carry no usable source path and
                        // suffix and are skipped.
                        if (fieldLi.Length >= 3)
                        {
                            //Type
                            string[] parseLi = fieldLi[0].Split(new[] { '=' });
                            // The first field must be "name=number", where the number converts to
                            // a FileType that has registered items. Anything else skips the line.
                            if(parseLi.Length == 2 && int.TryParse(parseLi[1], out int enumValue) && MyTools.TryConvert2Enum(enumValue, out FileType fileType) && MyStartup.TryGetItem(fileType, out MyHashSet<MyStartupItem> hashItem))
                            {
                                //check if setup depends on suffix, if so use only the one from the correct list
                                if (fileType == FileType.SetupUser && fieldLi[2] != MyEnvironment.p_Current.p_Suffix)
                                {
                                    continue;
                                }
                                    
                                string pathSrc = fieldLi[1];
                                // The entries after the first three fields; for example, a line
                                // with 5 fields yields 2 file entries.
                                MyList<string> fileInfos = new MyList<string>(fieldLi.Skip(3).Take(fieldLi.Length - 3));

                                // Zip mode is used because server names describe the zipped files,
                                // while Worker_Other scans local names in Standard mode.
                                MyFileInfo fileInfo = MyFileInfo.New(FileTypeMode.Zip, fileType);
                                // With hashOnlyThis null, every item of the file type is updated.
                                foreach (MyStartupItem item in hashItem.Where(x => hashOnlyThis == null || hashOnlyThis.Contains(x.Type)))
                                {
                                    lock (item.UpdInfo)
                                    {
                                        item.UpdInfo.CheckTime = DateTime.Now;
                                        item.UpdInfo.UpdItemSrc = item.ScanFileInfos(fileInfos, fileInfo, pathSrc);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Reached only when TryEnter succeeded, because the try is inside the if, so
                    // the lock is released exactly once.
                    Monitor.Exit(refreshIndexLock);
                }
            }
        }
        private static object refreshIndexLock = new object();
        /// <summary>
        /// Background worker: reads the local destination version, compares it with the source from
        /// the index, and downloads if needed. Errors are returned as text rather than thrown, for
        /// step 2 to report.
        /// </summary>
        public virtual string Worker_Other()
        {
            string errMsg = string.Empty;
            try
            {
                #region Find destination
                // Only items with a local file scan that directory; the other items keep an empty
                // destination.
                if (IsFlagSet(StartupFlag.HasDestFile))
                {
                    // Standard mode parses the local file names, while RefreshIndexItems parses
                    // server names in Zip mode.
                    MyFileInfo fileInfo = MyFileInfo.New(FileTypeMode.Standard, FileType);
                    lock (UpdInfo)
                    {
                        UpdInfo.UpdItemDest
                        = ScanFileInfos
                        (
                            Directory.EnumerateFiles(fileInfo.PathLocal).Select(x=> Path.GetFileName(x)),
                            fileInfo,
                            fileInfo.PathLocal
                        );
                    }
                }
                #endregion

                #region Find out status
                // Snapshot taken after the destination update above, so source and destination are
                // read together.
                MyUpdateInfo updInfo = MyStartup.GetUpdInfo(Type);

                //Find out status from source availability, destination availability and versions
                UpdaterItemStatus status;
                // Maps source validity, whether the item has a destination file, and destination
                // validity to one status.
                if (updInfo.UpdItemSrc.IsValid)
                {
                    //file with update exists
                    if (IsFlagSet(StartupFlag.HasDestFile))
                    {
                        if (updInfo.UpdItemDest.IsValid)
                        {
                            if (updInfo.IsUpdateAvailable)
                            {
                                status = UpdaterItemStatus.NewerAvailable;
                            }
                            else
                            {
                                status = UpdaterItemStatus.OK;
                            }
                        }
                        else
                        {
                            status = UpdaterItemStatus.NoDest;
                        }
                    }
                    else
                    {
                        // Items without a destination file are marked NewerAvailable, but the
                        // switch below sets itemOn from HasDestFile, so they download nothing.
                        status = UpdaterItemStatus.NewerAvailable;
                    }
                }
                else //file with update missing
                {
                    if (IsFlagSet(StartupFlag.HasDestFile))
                    {
                        if (updInfo.UpdItemDest.IsValid)
                        {
                            status = UpdaterItemStatus.NoSrc;
                        }
                        else
                        {
                            status = UpdaterItemStatus.NoSrcAndDest;
                        }
                    }
                    else
                    {
                        status = UpdaterItemStatus.NoSrc;
                    }
                }

                //Decide whether the file has to be downloaded
                bool itemOn;
                // Only NoDest and NewerAvailable, plus NoSrcAndDest for the types not listed
                // below, can lead to a download.
                switch (status)
                {
                    case UpdaterItemStatus.NoSrc:
                    case UpdaterItemStatus.OK:
                        itemOn = false;
                        break;
                    case UpdaterItemStatus.NoSrcAndDest:
                        // These types may start with neither a server nor a local file, and are
                        // then skipped without error.
                        if (Type == StartupItemType.Setup || Type == StartupItemType.SetupUser || Type == StartupItemType.Help || Type == StartupItemType.Helpkwd)
                        {
                            itemOn = false;
                        }
                        else
                        {
                            // For other items with a destination file this is true, which leads to
                            // the "File missing" exception below.
                            itemOn = IsFlagSet(StartupFlag.HasDestFile);
                        }
                        break;
                    case UpdaterItemStatus.NoDest:
                    case UpdaterItemStatus.NewerAvailable:
                        itemOn = IsFlagSet(StartupFlag.HasDestFile);
                        break;
                    default:
                        throw new Exception(MyStartup.FormatExceptionMsg("Unknown value", status.ToString()));
                }
                #endregion

                #region Download and write to disk
                if (itemOn)
                {
                    MyFileInfo fileInfo = MyFileInfo.New(FileTypeMode.Standard, FileType);
                    // The local name is the source name without its extension plus the local
                    // extension; for example, a source FileWithoutExt of "abc" and a DotExt of
                    // ".ext" give "abc.ext" in PathLocal.
                    MyPathRes pathDest
                    = MyPath.Get
                    (
                        fileInfo.PathLocal,
                        updInfo.UpdItemSrc.Path.FileWithoutExt + fileInfo.DotExt
                    );

                    //state error: Source file is missing
                    if (status == UpdaterItemStatus.NoSrcAndDest)
                    {
                        throw new Exception(MyStartup.FormatExceptionMsg("File missing", pathDest.LocalPathAndFile));
                    }

                    //download and write to disk
                    if (IsFlagSet(StartupFlag.LazyDownload))
                    {
                        //download and write in separate thread
                        Task.Run(() => { return Download(updInfo.UpdItemSrc.Path, pathDest); });
                    }
                    else
                    {
                        //waiting and using return value of routine
                        errMsg = Download(updInfo.UpdItemSrc.Path, pathDest);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                //state error something unexpected happened
                //set message - respectively publish message to task caller
                errMsg = ex.Message;
            }
            return errMsg;
        }
        /// <summary>
        /// Downloads the zip through MyWeb into the destination path. On success the destination
        /// info records the source version and the local path; errors are returned as text.
        /// </summary>
        private string Download(MyPathRes pathSrc, MyPathRes pathDest)
        {
            string errMsg = string.Empty;
            try
            {
                MyWeb.Access
                (
                    FileType,
                    x => x.DownloadZipToFile(x.Path + pathSrc.FileAndExt, pathDest.LocalPathAndFile)
                );
                lock (UpdInfo)
                {
                    UpdInfo.UpdItemDest = UpdInfo.UpdItemSrc;
                    UpdInfo.UpdItemDest.Path = pathDest;
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            return errMsg;
        }
        public virtual void Worker_Timer()
        {
            throw new NotSupportedException();
        }
        public virtual void Worker_Terminate()
        {
            throw new NotSupportedException();
        }
        #endregion      
        #region [public] Is Flag Set
        /// <summary>
        /// True only when every bit of mask is also set in Flag. For example, a Flag of
        /// HasWorker_MainThread_Step1 gives false for HasDestFile.
        /// </summary>
        public bool IsFlagSet(StartupFlag mask)
        {
            return (Flag & mask) == mask;
        }
        #endregion
        #region [protected] Cleanup Files
        /// <summary>
        /// Deletes the files in path whose names pass deleteThis. Errors on each file are ignored,
        /// and so are errors while listing the directory, so a locked file or a missing directory
        /// never throws.
        /// </summary>
        protected void CleanupFiles(string path, Func<string, bool> deleteThis)
        {
            try
            {
                // The predicate receives only the file name, not the full path.
                foreach (string s in Directory.EnumerateFiles(path).Select(x => Path.GetFileName(x)).Where(x => deleteThis(x)))
                {
                    try
                    {
                        //Important: Sometimes exceptions occur because the file seems to be in use
                        string pathAndFile = System.IO.Path.Combine(path, s);
                        if (File.Exists(pathAndFile))
                        {
                            File.Delete(pathAndFile);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
        #region [public] ScanFileInfos
        /// <summary>
        /// Picks the best candidate from file entries of the form "name|…", keeping only names that
        /// fileInfo can parse and that pass the version filter for this item's Type. Null input or
        /// no match gives an empty, invalid info.
        /// </summary>
        public MyUpdateItemInfo ScanFileInfos(IEnumerable<string> fileInfos, MyFileInfo fileInfo, string path)
        {            
            if (fileInfos != null)
            {
                List<MyUpdateItemInfo> li = new List<MyUpdateItemInfo>();
                foreach (string s in fileInfos)
                {
                    // Only the first '|' field, the file name, is used below.
                    string[] fieldLi = s.Split(new[] { '|' });
                    if (fieldLi.Length == 0)
                    {
                        continue;
                    }
                    if (!fileInfo.TryParseFileName(fieldLi[0]))
                    {
                        continue;
                    }

                    bool itemOn;
                    // Hosts and CustData take every parsed name. Names with two versions are
                    // filtered by program version, and any other pattern is kept.
                    switch (Type)
                    {
                        case StartupItemType.Hosts:
                        case StartupItemType.CustData:
                            itemOn = true;
                            break;
                        default:
                            if (fileInfo.Pattern == FileNamePattern.Prefix_Vers_Vers_DotExt)
                            {
                                switch (Type)
                                {
                                    case StartupItemType.Setup:
                                    case StartupItemType.SetupUser:
                                    case StartupItemType.Help:
                                    case StartupItemType.Helpkwd:
                                        // These types keep only files whose minimum program
                                        // version is at least the running one, such as setups that
                                        // are not older than the program.
                                        itemOn = fileInfo.VersMinProg >= MyVers.Vers_Exe;
                                        break;
                                    default:
                                        // Other data files need a minimum program version no
                                        // higher than the running one, so a file for a newer
                                        // program is skipped.
                                        itemOn = fileInfo.VersMinProg <= MyVers.Vers_Exe;
                                        break;
                                }
                            }
                            else
                            {
                                itemOn = true;
                            }
                            break;
                    }
                    if (!itemOn)
                    {
                        continue;
                    }

                    li.Add
                    (
                        new MyUpdateItemInfo
                        {
                            VersProgMin = fileInfo.VersMinProg,
                            Vers = fileInfo.Vers,
                            Path = MyPath.Get(PathFlag.None, path, fieldLi[0])
                        }
                    );
                }
                // Sorts by minimum program version first, then by file version, and takes the
                // last. For example, between (1.0, 5) and (2.0, 1) the second wins.
                MyUpdateItemInfo updItemSri = li.OrderBy(x => x.VersProgMin).ThenBy(x => x.Vers).LastOrDefault();
                if (updItemSri != null)
                {
                    return updItemSri;
                }
            }
            return new MyUpdateItemInfo();
        }
        #endregion
    }

    /// <summary>
    /// First startup item. It runs on the main thread and throws on the first missing or mismatched
    /// part of the installation.
    /// </summary>
    public class MyStartupItem_CheckEnvironment : MyStartupItem
    {
        #region [public] Type, Flag
        public override StartupItemType Type
        {
            get
            {
                return StartupItemType.CheckEnvironment;
            }
        }
        public override StartupFlag Flag
        {
            get
            {
                return StartupFlag.HasWorker_MainThread_Step1;
            }
        }
        #endregion
        #region [public] (override) Worker_MainThread_Step1
        /// <summary>
        /// Checks in order: the database DLL, the startup config file, each tool file, the database
        /// DLL's product version, and the common app data directory.
        /// </summary>
        public override void Worker_MainThread_Step1()
        {
            //Check data base files

            string pathAndFile = MyPath.PathAndFile_DataBaseDll;
            if (!File.Exists(pathAndFile))
            {
                throw new Exception(MyStartup.FormatExceptionMsg("CheckEnvironment: DataBase missing", MyPath.PathAndFile_DataBaseDll));
            }

            //Check startup files

            {
                pathAndFile = MyPath.Get(PathItemID.PathLocal_Prog, PathItemID.File_StartupExeConfig).LocalPathAndFile;
                if (!File.Exists(pathAndFile))
                {
                    throw new Exception(MyStartup.FormatExceptionMsg("file missing", Path.GetFileName(pathAndFile)));
                }
            }

            //Check external files

            foreach (PathItemID extFile in MyPath.GetTools())
            {
                pathAndFile = MyPath.Get(PathItemID.PathLocal_Tools, extFile).LocalPathAndFile;
                if (!File.Exists(pathAndFile))
                {
                    _ = MyPath.Get(PathItemID.PathLocal_Tools, extFile).FileAndExt;
                    throw new Exception(MyStartup.FormatExceptionMsg("DLL missing", pathAndFile));
                }
            }

            //Check a few constants

            System.Diagnostics.FileVersionInfo versInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(MyPath.PathAndFile_DataBaseDll);
            if (versInfo == null)
            {
                throw new Exception(MyStartup.FormatExceptionMsg("CheckEnvironment: DataBase version not found", MyPath.PathAndFile_DataBaseDll));
            }
            // The DLL's ProductVersion must equal MyVers.Vers_VistaDB exactly; both versions
            // appear in the message.
            if (MyVers.Vers_VistaDB.CompareTo(new Version(versInfo.ProductVersion)) != 0)
            {
                throw new Exception
                (
                    MyStartup.FormatExceptionMsg
                    (
                        "CheckEnvironment: DataBase version wrong",
                        string.Format("{0} <-> {1}", MyVers.Vers_VistaDB, new Version(versInfo.ProductVersion))
                    )
                );
            }

            if (!Directory.Exists(MyPath.Path_CommonAppData))
            {
                throw new Exception(MyStartup.FormatExceptionMsg("CheckEnvironment: Directory missing", MyPath.Path_CommonAppData));
            }
        }
        #endregion
    }

    /// <summary>
    /// Second startup item; it prepares the database layer, type tables and control resources on
    /// the main thread.
    /// </summary>
    public class MyStartupItem_InitStep1 : MyStartupItem
    {
        #region [public] Type, Flag
        public override StartupItemType Type
        {
            get
            {
                return StartupItemType.InitStep1;
            }
        }

        public override StartupFlag Flag
        {
            get
            {
                //startup
                return StartupFlag.HasWorker_MainThread_Step1;
            }
        }
        #endregion
        #region [public] (override) Worker_MainThread_Step1
        public override void Worker_MainThread_Step1()
        {
            // The source check runs only while a debugger is attached.
            if (Program.p_IsDebuggerAttached && !Program.CheckSourceSynch())
            {
                throw new Exception(MyStartup.FormatExceptionMsg("SourceSynch","Files not up to date"));
            }

            MyDb_Cluster.Init();
            MyTypes.Init();

            // Cursor reads the stream in its constructor, so the stream can be disposed right
            // after MyGrid.InitClass receives the cursor.
            using (MemoryStream ms = new MemoryStream(Properties.Resources.DragCol))
            {
                MyGrid.InitClass(Properties.Resources.DragColInsert, new Cursor(ms));
            }
            MyComboBox.InitClass(Properties.Resources.ComboBoxArrow_16x16);
            MyTextBox_ToolStripFind.InitClass(GridCmd.Find, 200, Properties.Resources.Find_16x16, Properties.Resources.Find_Cancel_16x16, MyCult.GetStr_Obj, StrID.Find, StrID.FindDelete);
            MyImageResource.Init();
        }
        #endregion
    }
}
