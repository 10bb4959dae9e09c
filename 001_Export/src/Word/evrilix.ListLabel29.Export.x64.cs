/*
 * Implements a WordprocessingML (.docx) export as a set of static entry points that an unmanaged
 * host calls per job. JobOpen hands out a job number, and each later call passes it back to find
 * that job's WordExportConfig in a shared dictionary. Element calls read a structure from an
 * unmanaged pointer, convert its positions to OpenXml units and append the serialized shape, text
 * box, picture or table to the job's current WordPage. Pages change either through SavePage or
 * when CheckPageNumber sees an element on a later page. Text areas and tables are built in steps:
 * an Add call returns an id, further calls fill paragraphs, rows or cells, and a Save call writes
 * the result out. SaveDocument finishes and writes the file, and JobClose disposes the job's
 * state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Text;
using System.Threading;
using evrilix.ListLabel.Export.Helper;
using evrilix.ListLabel.Export.Word.Properties;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using HeightRuleValues = DocumentFormat.OpenXml.Wordprocessing.HeightRuleValues;
using Path = System.IO.Path;
using Font = System.Drawing.Font;

namespace evrilix.ListLabel.Export.Word
{
    /// <summary>
    /// Export Wizard that exports a List &amp; Label report to Microsoft Word
    /// </summary>
    public sealed class WordExport
    {


        private static Assembly currentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.IndexOf(',') > 0)
            {
            // LoadLibrary returns IntPtr.Zero when the module cannot be found or loaded, and the
            // check below tests exactly that.
            IntPtr module = NativeMethods.LoadLibrary(args.Name.Substring(0, args.Name.IndexOf(',')) + ".dll");
            if (module != IntPtr.Zero)
            {
                //ListLabel has the correct code base.
                var stringBuilder = new System.Text.StringBuilder(256);
                // Fills the buffer with the file path of the module just loaded, writing at most
                // the 256 characters of capacity passed in.
                NativeMethods.GetModuleFileName(module, stringBuilder, stringBuilder.Capacity);
                // Loads the assembly from the exact file the native loader located, so the managed
                // code comes from the same path the native search resolved.
                return Assembly.LoadFile(stringBuilder.ToString());
            }
            }
            //Make sure an Exception is thrown if ListLabel is not found.
            // You can use a breakpoint to catch this occurance.
            return null;
        }
        /// <summary>
        /// Job counter shared by all jobs. JobOpen increments it under _lockForConfigs and uses the
        /// new value as the job number, so numbers start at 1 and are not reused after JobClose.
        /// The handler registration in JobOpen relies on the value being 1 exactly once.
        /// </summary>
        internal static int _job = 0;
        /// <summary>
        /// Per-job state keyed by the number JobOpen returned. Most entry points look their job up
        /// here and return false or 0 when the key is missing. Entries are added by JobOpen and
        /// removed by JobClose.
        /// </summary>
        internal static Dictionary<int, WordExportConfig> _configs = new Dictionary<int, WordExportConfig>();
        /// <summary>
        /// One lock object guards _configs, _lastPageNos and _textBoxId, and most entry points hold
        /// it for their whole body. C# lock is reentrant for the owning thread, so CheckPageNumber,
        /// TextBoxId and LogExceptionDetails can take it again while a caller already holds it.
        /// </summary>
        internal static object _lockForConfigs = new object();
        /// <summary>
        /// Per-thread map from report container id to a counter, keyed by managed thread id rather
        /// than by job. It is reached only through TextBoxId.
        /// </summary>
        private static Dictionary<int, Dictionary<string, int>> _textBoxId = new Dictionary<int, Dictionary<string, int>>();
        /// <summary>
        /// Returns the calling thread's dictionary and creates and registers an empty one on that
        /// thread's first access. AddTable adds each new reportContainerId here with the value 0.
        /// Two jobs running on the same thread share one dictionary.
        /// </summary>
        public static Dictionary<string, int> TextBoxId
        {
            get
            {
                lock (_lockForConfigs)
                {
                    Dictionary<string, int> textBoxes = null;
                    var t = Thread.CurrentThread;
                    if (!_textBoxId.TryGetValue(t.ManagedThreadId, out textBoxes))
                    {
                        textBoxes = new Dictionary<string, int>();
                        _textBoxId.Add(t.ManagedThreadId, textBoxes);
                    }
                    return textBoxes;
                }
            }
        }
        /// <summary>
        /// Backing counter for UniqueID. It starts at 0, so the first id handed out is 1.
        /// </summary>
        private static int _uniqueID = 0;
        /// <summary>
        /// Used to generate unique identifiers for OpenXml elements. For example: Charts.
        /// </summary>
        public static uint UniqueID
        {
            get {
            // Interlocked.Increment gives concurrent callers distinct values without taking the
            // config lock. After int.MaxValue increments the counter wraps to a negative int, and
            // Convert.ToUInt32 then throws OverflowException.
            return Convert.ToUInt32(Interlocked.Increment(ref _uniqueID)); }
        }

        /// <summary>
        /// The constructor is private and the class is used only through its static members, so no
        /// instance is created from outside.
        /// </summary>
        private WordExport()
        {

        }

        /// <summary>
        /// Last page number recorded per job. CheckPageNumber and SavePage set it and JobClose
        /// removes it. A job without an entry counts as being on page 1.
        /// </summary>
        private static Dictionary<int, uint> _lastPageNos = new Dictionary<int, uint>();

        /// <summary>
        /// Writes to the job's trace listener: the exception's type and message, then the inner
        /// exception's type and message if there is one, then the stack trace line by line. Nothing
        /// is written when the job is unknown or its config was created without debug mode, so
        /// every catch block can call it unconditionally.
        /// </summary>
        internal static void LogExceptionDetails(Exception ex, int job)
        {
            lock (_lockForConfigs)
            {
                if (_configs.ContainsKey(job))
                {
                    if (_configs[job]._debug)
                    {
                        _configs[job].ExportTraceListener.WriteLine(String.Format(".NET: caught {0}" +
                                                                                  " ({1}).", ex.GetType().ToString(), ex.Message));
                        if (ex.InnerException != null)
                        {
                            _configs[job].ExportTraceListener.WriteLine(String.Format(".NET: inner Exception {0}" +
                                                                                      " ({1}).", ex.InnerException.GetType().ToString(), ex.InnerException.Message));
                        }
                        _configs[job].ExportTraceListener.WriteLine(".NET: Stack Trace:");
                        // Splitting on '\n' only turns each stack frame into its own WriteLine
                        // call. A '\r' before the '\n' stays at the end of each line.
                        foreach (string line in ex.StackTrace.Split('\n'))
                        {
                            _configs[job].ExportTraceListener.WriteLine(line);
                        }
                    }
                }
            }
        }

        #region Export Functions

        #region JOB Functions

        /// <summary>
        /// Initializes the Export Wizard
        /// </summary>
        /// <param name="debugMode">Debug Mode</param>
        /// <param name="jobNumber">Unique Job Identifier</param>
        /// <returns></returns>
        public static bool JobOpen([MarshalAs(UnmanagedType.Bool)] bool debugMode, IntPtr jobNumber)
        {
            lock (_lockForConfigs)
            {
                try
                {
                    // The incremented counter becomes this job's number. Because the body runs
                    // under _lockForConfigs, concurrent JobOpen calls get distinct, increasing
                    // numbers.
                    _job = Interlocked.Increment(ref _job);
                    // Only the first job ever opened adds the assembly resolve handler to the
                    // AppDomain. Later jobs rely on that registration, and JobClose does not
                    // remove it.
                    if (_job == 1)
                    {
                        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(currentDomain_AssemblyResolve);
                    }
                    // Runs on every JobOpen before the job's config exists. If this check throws,
                    // the catch below has no config to log into.
                    VerifySecurityEvidenceForIsolatedStorage(typeof(WordExport).Assembly);
                    // The config receives the debug flag, which LogExceptionDetails checks before
                    // it writes anything.
                    _configs.Add(_job, new WordExportConfig(debugMode));
                    if (_configs.ContainsKey(_job))
                    {
                        _configs[_job].ExportTraceListener.WriteLine("JobOpen SUCEEDED Word -> " + _job);
                    }
                    if (!_configs.ContainsKey(_job) || _job <= 0)
                    {
                        _configs[_job].ExportTraceListener.WriteLine("JobOpen -> FAILED");
                    }
                    // The job number goes back to the host through unmanaged memory, so jobNumber
                    // must point to at least four writable bytes. On failure the catch writes -1
                    // to the same place.
                    Marshal.WriteInt32(jobNumber, _job);
                }
                catch (Exception ex)
                {
                    // The config for _job may not be registered yet at this point, and then
                    // LogExceptionDetails writes nothing.
                    LogExceptionDetails(ex, _job);
                    Marshal.WriteInt32(jobNumber, -1);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Tests whether the current AppDomain can open a domain-scoped user isolated store. If
        /// that throws IsolatedStorageException, the domain's Url and Zone host evidence are
        /// replaced by the given assembly's file location and the MyComputer zone. That evidence is
        /// then written into the AppDomain by reflection. If the store opens, the evidence is left
        /// unchanged.
        /// </summary>
        public static void VerifySecurityEvidenceForIsolatedStorage(Assembly assembly)
        {

            // detection of security problems with isolated storage and add an 
            // exception directory if there are any problems
            bool bExceptionDirIsolatedStorageSecurity = true;
            Evidence ev = Thread.GetDomain().Evidence;
            try
            {
                // The store is opened only as a test and disposed at once; its contents are never
                // read.
                IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForDomain();
                storage.Dispose();
            }
            catch (IsolatedStorageException)
            {
                bExceptionDirIsolatedStorageSecurity = false;
            }

            // bugfix for isolated storage - solution detects if zone/url were given and
            // removes them - then adds our url and zone
            if (!bExceptionDirIsolatedStorageSecurity)
            {
                // Both evidence types are removed first, so the Url and Zone added next are the
                // only ones of their kind.
                ev.RemoveType(typeof(Url));
                ev.RemoveType(typeof(Zone));

                // AddHost statt AddHostEvidence<T>: Mono kennt nur die nicht generische Form
                ev.AddHost(new Url(assembly.Location));
                ev.AddHost(new Zone(SecurityZone.MyComputer));

                AppDomain current = Thread.GetDomain();
                // Sets the non-public instance field "_SecurityIdentity" on the AppDomain object
                // through reflection. If the runtime has no field of that name, GetField returns
                // null and SetValue throws NullReferenceException. JobOpen's catch turns that into
                // a failed open.
                current.GetType().GetField("_SecurityIdentity", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(current, ev);
            }
        }

        /// <summary>
        /// Closes the Export Wizard and frees all allocated resources
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <returns></returns>
        public static bool JobClose([MarshalAs(UnmanagedType.I4)] int job)
        {
            lock (_lockForConfigs)
            {
                try
                {
                    // An unknown job, or one whose entry is null, skips cleanup and still returns
                    // true. Dispose runs before the job leaves the two dictionaries, so an
                    // exception from Dispose leaves both entries in place and the method returns
                    // false.
                    if (_configs.ContainsKey(job) && _configs[job] != null)
                    {
                        _configs[job].ExportTraceListener.WriteLine("JobClose" + job);
                        _configs[job].Dispose();
                        _lastPageNos.Remove(job);
                        _configs.Remove(job);
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    return false;
                }
                // A full garbage collection runs after every close, including closes of unknown
                // jobs, while _lockForConfigs is still held.
                GC.Collect();
                return true;
            }
        }

        /// <summary>
        /// Provides list &amp; label with a progress manager to indicate export progress
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="progressManager">Pointer to a progress manager (IUnknown)</param>
        public static void SetProgressManager(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.IUnknown)] object progressManager)
        {
            try
            {
                _configs[job].ExportTraceListener.WriteLine(">> SetProgressManager");
                if (_configs.ContainsKey(job))
                {
                    // The host's COM object is cast to ILlProgressManager. An object that does not
                    // implement it throws InvalidCastException, which is logged and rethrown. A
                    // null object stays null.
                    _configs[job].ProgressManager = (ILlProgressManager)progressManager;
                    // A non-null manager gets one progress section with the value 10. The section
                    // id goes by ref into the config's ProgressManagerId field, and SaveDocument
                    // later reports 100 on that id.
                    if (_configs[job].ProgressManager != null)
                    {
                        // Add progress sections wherever appropriate in your code...
                        _configs[job].ProgressManager.AddProgressSection(10, ref _configs[job].ProgressManagerId);
                    }
                }

                _configs[job].ExportTraceListener.WriteLine("<< SetProgressManager");
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
        }


        /// <summary>
        /// Sets the scaling factors for each element in the report
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="widthFactor">Determines, how much the width of every element should be expanded or minimized independently</param>
        /// <param name="heightFactor">Determines, how much the height of every element should be expanded or minimized independently</param>
        /// <returns></returns>
        public static bool SetScalingFactors(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.R8)] double widthFactor,
            [MarshalAs(UnmanagedType.R8)] double heightFactor)
        {
            var returnValue = false;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> SetScalingFactors");
                        _configs[job].ExportTraceListener.WriteLine("WidthFactor = " + widthFactor + " | HeightFactor = " + heightFactor);
                        // The factors are only stored. AddRow applies ScalingPercentageHeight to
                        // rows without an exact height, and AddCell applies ScalingPercentageWidth
                        // to every cell width. Both divide coordinates by 100 first, so a factor
                        // of 100 leaves sizes unchanged. Example: a width factor of 50 turns a
                        // cell span of 40000 into 20000 before the division by 1000. Rows and
                        // cells created before this call keep their earlier sizes.
                        _configs[job].ScalingPercentageWidth = widthFactor;
                        _configs[job].ScalingPercentageHeight = heightFactor;
                        returnValue = true;
                        _configs[job].ExportTraceListener.WriteLine("<<< SetScalingFactors");

                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Builds a WordPageProperties from the margins, size and orientation passed and assigns it
        /// to the job's document. pageNo appears only in the log, so each call overwrites the
        /// previous settings whatever page it names.
        /// </summary>
        public static bool AddPageProperties(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.I4)] int orientation,
            [MarshalAs(UnmanagedType.I4)] int height,
            [MarshalAs(UnmanagedType.I4)] int width,
            [MarshalAs(UnmanagedType.I4)] int marginLeft,
            [MarshalAs(UnmanagedType.I4)] int marginBottom,
            [MarshalAs(UnmanagedType.I4)] int marginRight,
            [MarshalAs(UnmanagedType.I4)] int marginTop,
            [MarshalAs(UnmanagedType.I4)] int pageNo)
        {
            var returnValue = false;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> AddPageProperties");
                        _configs[job].ExportTraceListener.WriteLine("PageProperties for page -> " + pageNo);

                        var pageProperties = new WordPageProperties
                        {
                            Orientation = orientation,
                            Height = height,
                            Width = width,
                            MarginLeft = marginLeft,
                            MarginBottom = marginBottom,
                            MarginRight = marginRight,
                            MarginTop = marginTop
                        };
                        // Writes into the WordDocument that CreateDocument assigns. If Document is
                        // null, this throws NullReferenceException, which is logged and rethrown.
                        _configs[job].Document.PageProperties = pageProperties;
                        returnValue = true;
                        _configs[job].ExportTraceListener.WriteLine("Orientation for page -> " + pageProperties.Orientation);
                        _configs[job].ExportTraceListener.WriteLine("<<< AddPageProperties");
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Creates the current WordDocument
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="path">Complete Path including Filename</param>
        /// <returns></returns>
        public static bool CreateDocument(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.LPWStr)] string path)
        {
            bool ret = false;
            lock (_lockForConfigs)
            {
                try
                {
                    // A non-empty path is required. The Options collection, as set so far through
                    // SetOption, goes to the WordDocument constructor together with the path.
                    if (_configs.ContainsKey(job) && !String.IsNullOrEmpty(path))
                    {
                        _configs[job].ExportTraceListener.WriteLine("CreateDocument Path -> " + path);
                        try
                        {
                            _configs[job].Document = new WordDocument(path, _configs[job].Options);
                            _configs[job].ExportTraceListener.WriteLine("CreateDocument SUCCEEDED -> " + path + " Job -> " + job);
                            ret = true;
                        }
                        catch (IOException ex)
                        {
                            // An IOException while creating the document is logged together with
                            // the access rules of the target directory, one line per identity with
                            // its rights. The method then returns false instead of rethrowing.
                            LogExceptionDetails(ex, job);
                            _configs[job].ExportTraceListener.WriteLine("CreateDocument FAILED -> " + path + " Job -> " + job);
                            // For a root path, Path.GetDirectoryName returns null and
                            // GetAccessControl throws. That exception leaves this catch and is
                            // logged by the outer one, so the result is still false.
                            DirectorySecurity sec = Directory.GetAccessControl(Path.GetDirectoryName(path));

                            // Explicit and inherited rules are both listed, with identities
                            // translated to NTAccount names.
                            AuthorizationRuleCollection acl = sec.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount));
                            foreach (FileSystemAccessRule accRule in acl)
                            {
                                var identity = accRule.IdentityReference.Value;
                                var rights = accRule.FileSystemRights.ToString();
                                _configs[job].ExportTraceListener.WriteLine(identity + ":" + rights);
                            }
                            ret = false;
                        }
                    }
                    else if (String.IsNullOrEmpty(path) || _job <= 0)
                    {
                        // Reached for an empty path. If the job is also unknown, _configs[job]
                        // throws KeyNotFoundException here, and the outer catch ends the call with
                        // false.
                        _configs[job].ExportTraceListener.WriteLine("CreateDocument FAILED -> " + path + " Job -> " + job);
                    }
                }
                catch (Exception ex)
                {
                    // Unlike most entry points, this method swallows other exceptions: they are
                    // logged and the host sees false.
                    LogExceptionDetails(ex, job);
                }
            }
            return ret;
        }

        /// <summary>
        /// Saves all pending changes of the current Document and clears the current page
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <returns></returns>
        public static bool SaveDocument([MarshalAs(UnmanagedType.I4)] int job)
        {
            var returnValue = false;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> SaveDocument");
                    // Logging the orientation reads PageProperties, so this line throws if
                    // PageProperties is null.
                    _configs[job].ExportTraceListener.WriteLine(">>> Orientation: " + _configs[job].Document.PageProperties.Orientation);
                    // Runs without _lockForConfigs. FinishDocument comes before SaveDocument. This
                    // method does not hand CurrentWordPage to the document itself; pages reach the
                    // document through SaveCurrentPage in SavePage and CheckPageNumber.
                    _configs[job].Document.FinishDocument();
                    _configs[job].Document.SaveDocument();

                    if (_configs[job].ProgressManager != null)
                    {
                        // Reports completion on the section registered in SetProgressManager;
                        // skipped when no manager was set.
                        _configs[job].ProgressManager.SetProgress(_configs[job].ProgressManagerId, 100, null);
                    }
                    returnValue = true;
                    _configs[job].ExportTraceListener.WriteLine("<< SaveDocument");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return returnValue;
        }

        /// <summary>
        /// Starts a new page when an element belongs to a later page than the job's last recorded
        /// page. The previous page, if there is one, gets a page break and is handed to the
        /// document. A fresh WordPage becomes current and the new number is recorded. Example: with
        /// the last page at 2, an element on page 3 closes page 2; a second element on page 3 finds
        /// 3 &lt; 3 false and joins the same page. Elements with a lower page number than the last
        /// one also go onto the current page.
        /// </summary>
        private static void CheckPageNumber(int job, uint pageNumber)
        {
            uint lastPageNo;
            lock (_lockForConfigs)
            {
                if (!_lastPageNos.TryGetValue(job, out lastPageNo))
                {
                    // A job without a recorded page counts as being on page 1. Elements of page 1
                    // therefore never start a page here and are appended to whatever
                    // CurrentWordPage already holds.
                    lastPageNo = 1;
                }
            }
            // The lock is released for the comparison and the page work and taken again only to
            // record the number. Callers that already hold _lockForConfigs keep the whole sequence
            // under one lock, because the lock is reentrant.
            if (lastPageNo < pageNumber)
            {
                if (_configs[job].CurrentWordPage != null)
                {
                    // The break goes at the end of the finished page before the page is saved.
                    _configs[job].CurrentWordPage.AppendPageBreak();
                    _configs[job].Document.SaveCurrentPage(_configs[job].CurrentWordPage);
                }
                _configs[job].CurrentWordPage = new WordPage();
                lock (_lockForConfigs) { _lastPageNos[job] = pageNumber; }
            }
        }

        /// <summary>
        /// Saves the current WordPage and creates a new WordPage
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="nextPageNumber">Page Number of next Page</param>
        /// <returns></returns>
        public static bool SavePage(
            [MarshalAs(UnmanagedType.I4)] int job,
            uint nextPageNumber)
        {
            var returnValue = false;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> SavePage");

                    // Unlike CheckPageNumber, this closes the current page and opens a new one
                    // without any condition, then records nextPageNumber as the last page.
                    // Example: after SavePage(job, 4), elements on page 4 go straight onto the new
                    // page, while an element on page 5 triggers another break through
                    // CheckPageNumber.
                    if (_configs[job].CurrentWordPage != null)
                    {
                        _configs[job].CurrentWordPage.AppendPageBreak();
                        _configs[job].Document.SaveCurrentPage(_configs[job].CurrentWordPage);
                    }
                    _configs[job].CurrentWordPage = new WordPage();
                    lock (_lockForConfigs) { _lastPageNos[job] = nextPageNumber; }

                    returnValue = true;
                    _configs[job].ExportTraceListener.WriteLine("<<< SavePage");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return returnValue;
        }

        public static bool SetOption(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.LPWStr)] string optionName,
            [MarshalAs(UnmanagedType.LPWStr)] string optionValue)
        {
            var returnValue = false;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job) && !String.IsNullOrEmpty(optionName))
                    {
                        _configs[job].ExportTraceListener.WriteLine("SetOption(" + optionName + "," + optionValue + ")");
                        // The indexer adds the option, or overwrites an earlier value with the
                        // same name. A null value is stored as passed. A null or empty name
                        // returns false without touching the options.
                        _configs[job].Options[optionName] = optionValue;
                        returnValue = true;
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return returnValue;
        }
        #endregion

        #region General Drawing Functions
        /// <summary>
        /// Adds a new rectangle to the report
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="props">Predefined properties of the rectangle</param>
        /// <returns></returns>
        public static bool AddRect([MarshalAs(UnmanagedType.I4)] int job, IntPtr props)
        {
            var returnValue = false;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> AddRect");
                    var rect = new WordRect();
                    // Copies the structure out of unmanaged memory, so props must point to data
                    // laid out as RectProperties. AddRect runs without taking _lockForConfigs
                    // itself.
                    var rectProperties = (RectProperties)Marshal.PtrToStructure(props, typeof(RectProperties));
                    _configs[job].ExportTraceListener.WriteLine("PageNumber: " + rectProperties.pageNo);
                    // Must run before anything is appended, because it may replace CurrentWordPage
                    // with a new page for this element's page number.
                    CheckPageNumber(job, rectProperties.pageNo);
                    // The raw fill pattern number is kept on the properties, and is also mapped to
                    // an OpenXml fill type below.
                    rect.Properties.FillType = rectProperties.fillPattern;
                    _configs[job].ExportTraceListener.WriteLine(">>> FillType " + rectProperties.fillPattern);
                    // Solid uses the background colour only. Translucent and opaque both become a
                    // horizontal gradient from the background colour to the foreground colour. Any
                    // other pattern leaves PropertyFill as WordRect created it.
                    switch (rectProperties.fillPattern)
                    {
                        case (int)FillPattern.FillPatternSolid:
                            {
                                rect.Properties.PropertyFill.FillType = FillTypeValues.Solid;
                                // ColorTranslator.FromWin32 reads the value as a Win32 COLORREF,
                                // with red in the low byte.
                                rect.Properties.PropertyFill.FillColor =
                                    new HexColor(
                                        ColorTranslator.FromWin32((int)rectProperties.backgroundFillPatternColor));
                                break;
                            }
                        case (int)FillPattern.FillPatternTranslucent:
                        case (int)FillPattern.FillPatternOpaque:
                            {
                                rect.Properties.PropertyFill.FillType = FillTypeValues.GradientHorizontal;
                                rect.Properties.PropertyFill.FillColor =
                                    new HexColor(
                                        ColorTranslator.FromWin32((int)rectProperties.backgroundFillPatternColor));
                                rect.Properties.PropertyFill.FillColor2 =
                                    new HexColor(
                                        ColorTranslator.FromWin32((int)rectProperties.foregroundFillPatternColor));
                                break;
                            }
                    }

                    // Only the left border defines the outline. A zero left weight leaves stroke
                    // weight and colour at their defaults, even if other sides have a weight.
                    if (rectProperties.borderWeightLeft != 0)
                    {
                        // The weight is divided by 10 and multiplied by 360000; for example, a
                        // weight of 5 gives 5 / 10 * 360000 = 180000. Lines, ovals, text areas and
                        // free images use the same formula.
                        rect.Properties.StrokeWeight = (rectProperties.borderWeightLeft / 10f) * 360000;
                        rect.Properties.StrokeColor =
                            new HexColor(ColorTranslator.FromWin32((int)rectProperties.borderColorLeft));
                    }

                    // Each position comes from left and top, and each size from right - left and
                    // bottom - top. Every value passes through ConvertToEMUS before it is stored.
                    var rectLeft = WordConverter.ConvertToEMUS(rectProperties.left);
                    var rectTop = WordConverter.ConvertToEMUS(rectProperties.top);
                    var rectWidth = WordConverter.ConvertToEMUS(rectProperties.right - rectProperties.left);
                    var rectHeight = WordConverter.ConvertToEMUS(rectProperties.bottom - rectProperties.top);
                    _configs[job].ExportTraceListener.WriteLine(">>> rectLeft " + rectLeft);
                    _configs[job].ExportTraceListener.WriteLine(">>> rectTop " + rectTop);
                    rect.Properties.Position.Set(rectLeft, rectTop, rectWidth, rectHeight);
                    // The properties and the serialized XML are appended to the current page
                    // together.
                    _configs[job].CurrentWordPage.AppendElement(rect.Properties, rect.Serialize());
                    returnValue = true;
                    _configs[job].ExportTraceListener.WriteLine("<<< AddRect");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return returnValue;
        }

        /// <summary>
        /// Adds a new line to the report
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="props">Predefined properties of the line</param>
        /// <returns></returns>
        public static bool AddLine(
            [MarshalAs(UnmanagedType.I4)] int job,
            IntPtr props)
        {
            var returnValue = false;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> Line");
                        var lineProperties = (LineProperties)Marshal.PtrToStructure(props, typeof(LineProperties));
                        CheckPageNumber(job, lineProperties.pageNo);
                        // The line colour is a COLORREF converted with ColorTranslator.FromWin32.
                        var lineColor = ColorTranslator.FromWin32((int)lineProperties.lineColor);
                        var line = new WordLine();

                        double height = 0;
                        double top = 0;
                        double left = 0;
                        bool verticalFlip = false;

                        //if word have to draw a line bottom up this wont work well
                        //we have to switch top and bottom
                        if (lineProperties.bottom - lineProperties.top < 0)
                        {
                            // Example: top 50 and bottom 20 give a height of 30, a box starting at
                            // 20, and VerticalFlip set. The line then runs from bottom-left to
                            // top-right inside a box of positive height.
                            height = (lineProperties.bottom - lineProperties.top) * -1;
                            left = lineProperties.left;
                            top = lineProperties.bottom;
                            verticalFlip = true;
                        }
                        else
                        {
                            // Top-down and horizontal lines keep their order; a horizontal line
                            // has a height of 0.
                            height = (lineProperties.bottom - lineProperties.top);
                            left = lineProperties.left;
                            top = lineProperties.top;
                        }

                        // Only the vertical direction is normalised; the width is right - left as
                        // given.
                        line.Properties.Position.Set(
                            WordConverter.ConvertToEMUS(left),
                            WordConverter.ConvertToEMUS(top),
                            WordConverter.ConvertToEMUS(lineProperties.right - lineProperties.left),
                            WordConverter.ConvertToEMUS(height));
                        line.Properties.Position.VerticalFlip = verticalFlip;

                        // The stroke colour is always set, split into its red, green and blue
                        // parts.
                        line.Properties.StrokeColor.Set(lineColor.R, lineColor.G, lineColor.B);
                        // Same weight formula as rectangles; for example, 10 gives 360000.
                        line.Properties.StrokeWeight = (lineProperties.lineWeight / 10f) * 360000;
                        // The line type number is passed through unchanged to the serializer.
                        line.Properties.LineType = lineProperties.lineType;

                        _configs[job].CurrentWordPage.AppendElement(
                            line.Properties,
                            line.Serialize());
                        returnValue = true;
                        _configs[job].ExportTraceListener.WriteLine("<<< Line");
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Adds a new oval to the report
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="props">Predefined properties of the oval</param>
        /// <returns></returns>
        public static bool AddOval(
            [MarshalAs(UnmanagedType.I4)] int job,
            IntPtr props)
        {
            var returnValue = false;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> Oval");
                        var ovalProperties = (OvalProperties)Marshal.PtrToStructure(props, typeof(OvalProperties));
                        CheckPageNumber(job, ovalProperties.pageNo);
                        var lineColor = ColorTranslator.FromWin32((int)ovalProperties.lineColor);
                        var oval = new WordOval();
                        // Bounding box: the top-left corner is at left/top, and the size is right
                        // - left by bottom - top.
                        oval.Properties.Position.Set(
                            WordConverter.ConvertToEMUS(ovalProperties.left),
                            WordConverter.ConvertToEMUS(ovalProperties.top),
                            WordConverter.ConvertToEMUS(ovalProperties.right - ovalProperties.left),
                            WordConverter.ConvertToEMUS(ovalProperties.bottom - ovalProperties.top));

                        // Unlike AddRect, the stroke colour and weight are always set, so a line
                        // weight of 0 gives a stroke weight of 0.
                        oval.Properties.StrokeColor.Set(lineColor.R, lineColor.G, lineColor.B);
                        oval.Properties.StrokeWeight = (ovalProperties.lineWeight / 10f) * 360000;
                        oval.Properties.FillType = ovalProperties.fillPattern;

                        // Same fill mapping as AddRect: solid uses the background colour,
                        // translucent and opaque become a horizontal gradient, and other patterns
                        // keep the default.
                        switch (ovalProperties.fillPattern)
                        {
                            case (int)FillPattern.FillPatternSolid:
                                {
                                    oval.Properties.PropertyFill.FillType = FillTypeValues.Solid;
                                    oval.Properties.PropertyFill.FillColor =
                                        new HexColor(ColorTranslator.FromWin32((int)ovalProperties.backgroundFillPatternColor));
                                    break;
                                }
                            case (int)FillPattern.FillPatternTranslucent:
                            case (int)FillPattern.FillPatternOpaque:
                                {
                                    oval.Properties.PropertyFill.FillType = FillTypeValues.GradientHorizontal;
                                    oval.Properties.PropertyFill.FillColor =
                                        new HexColor(ColorTranslator.FromWin32((int)ovalProperties.backgroundFillPatternColor));
                                    oval.Properties.PropertyFill.FillColor2 =
                                        new HexColor(ColorTranslator.FromWin32((int)ovalProperties.foregroundFillPatternColor));
                                    break;
                                }
                        }
                        _configs[job].CurrentWordPage.AppendElement(
                            oval.Properties,
                            oval.Serialize());
                        returnValue = true;
                        _configs[job].ExportTraceListener.WriteLine("<<< Oval");
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return returnValue;
        }

        #endregion

        #region Text Area

        /// <summary>
        /// Creates a new text area
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="props">Predefined properties of the text area</param>
        /// <returns></returns>
        public static long AddTextArea(
            [MarshalAs(UnmanagedType.I4)] int job,
            IntPtr props)
        {
            long newTextArea = 0;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> TextArea");
                        var rectProperties = (RectProperties)Marshal.PtrToStructure(props, typeof(RectProperties));
                        CheckPageNumber(job, rectProperties.pageNo);
                        // The text area is only prepared here. It is stored under a new id, filled
                        // by AddParagraphToTextArea and written out by SaveTextArea.
                        // CheckPageNumber runs now, but the area joins whatever page is current
                        // when SaveTextArea is called.
                        var textArea = new WordTextArea();

                        textArea.Properties.Position.Set(
                            WordConverter.ConvertToEMUS(rectProperties.left),
                            WordConverter.ConvertToEMUS(rectProperties.top),
                            WordConverter.ConvertToEMUS(rectProperties.right - rectProperties.left),
                            WordConverter.ConvertToEMUS(rectProperties.bottom - rectProperties.top));
                        _configs[job].ExportTraceListener.WriteLine(textArea.Properties.Position);
                        // The outline uses the left border only. Unlike AddRect, the stroke is set
                        // even when that weight is 0.
                        var lineColor = ColorTranslator.FromWin32((int)rectProperties.borderColorLeft);
                        textArea.Properties.StrokeColor.Set(lineColor.R, lineColor.G, lineColor.B);
                        // Same weight formula as shapes; for example, a weight of 2 gives 72000.
                        textArea.Properties.StrokeWeight = (rectProperties.borderWeightLeft / 10f) * 360000;
                        textArea.Properties.FillType = rectProperties.fillPattern;

                        switch (rectProperties.fillPattern)
                        {
                            case (int)FillPattern.FillPatternSolid:
                                {
                                    textArea.Properties.PropertyFill.FillType = FillTypeValues.Solid;
                                    textArea.Properties.PropertyFill.FillColor =
                                         new HexColor(ColorTranslator.FromWin32((int)rectProperties.backgroundFillPatternColor));
                                    break;
                                }

                            case (int)FillPattern.FillPatternTranslucent:
                            case (int)FillPattern.FillPatternOpaque:
                                {
                                    textArea.Properties.PropertyFill.FillType = FillTypeValues.GradientHorizontal;
                                    textArea.Properties.PropertyFill.FillColor =
                                         new HexColor(ColorTranslator.FromWin32((int)rectProperties.backgroundFillPatternColor));
                                    textArea.Properties.PropertyFill.FillColor2 =
                                        new HexColor(ColorTranslator.FromWin32((int)rectProperties.foregroundFillPatternColor));
                                    break;
                                }
                        }

                        // Ids count up per job from 1. The new value is both the TextAreas key and
                        // the return value, so a return of 0 means the job was unknown.
                        _configs[job].TextAreaCount = Interlocked.Increment(ref _configs[job].TextAreaCount);
                        _configs[job].TextAreas.Add(_configs[job].TextAreaCount, textArea);
                        newTextArea = _configs[job].TextAreaCount;

                        _configs[job].ExportTraceListener.WriteLine("<<< TextArea");

                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return newTextArea;
        }

        /// <summary>
        /// Adds a new paragraph including text and font-format to a prepared text area
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="textArea">Text Area Identifier</param>
        /// <param name="props">Predefined properties of the paragraph</param>
        /// <returns></returns>
        public static bool AddParagraphToTextArea(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.I4)] int textArea,
            IntPtr props)
        {
            var returnValue = false;
            lock (_lockForConfigs)
            {
                try
                {
                    // The structure is read before the job is checked, so props must be valid even
                    // when the job or id turns out unknown.
                    var paragraphProperties = (ParagraphProperties)Marshal.PtrToStructure(props, typeof(ParagraphProperties));
                    // An unknown job or text area id returns false. Ids disappear in SaveTextArea,
                    // so paragraphs cannot be added to an area after it has been saved.
                    if (_configs.ContainsKey(job) && _configs[job].TextAreas.ContainsKey(textArea))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> AddParagraphToTextArea");

                        //It is possible to provide a single paragraph content, with many lines, with a 
                        //newline character at the end or merged into the content. MS Word does not split
                        //paragraphs with newline characters automatically.

                        //We need to split the content, fixing the newline, if necessary, and 
                        //create a text paragraph for each line

                        var textLines = (paragraphProperties.content.Split(new[] {'\n'})).ToList();
                        var currentLine = 0;

                        // Example: "Total\n\nSum\n" splits into "Total", "", "Sum" and "". Only
                        // "Total" and "Sum" become paragraphs, so blank lines are dropped and the
                        // order is kept. Only '\n' separates lines; a '\r' stays part of the text
                        // passed to RemoveInvalidXmlChars.
                        foreach (var text in textLines)
                        {
                            if (!String.IsNullOrEmpty(text))
                            {
                                var newParagraphProperties = new WordTextParagraph();
                                _configs[job].ExportTraceListener.WriteLine("Content -> " + newParagraphProperties.Content);
                                // The paragraph content is the line after RemoveInvalidXmlChars.
                                // The checks below still use the original line.
                                newParagraphProperties.Content = WordConverter.RemoveInvalidXmlChars(text);
                                _configs[job].ExportTraceListener.WriteLine("Content (Removed invalid xml chars) -> " + newParagraphProperties.Content);
                                // Empty strings were filtered out above, so this branch runs only
                                // for a line of exactly one space. Its spacing is the font size
                                // minus the font's external leading in points, or the font size
                                // itself when that difference is negative. Example: size 10 with
                                // an external leading of 2 gives 8.
                                if (text == String.Empty || text == " ")
                                {
                                    // The Font is built from the name and size only to measure its
                                    // external leading.
                                    var fontInformation = new FontInformation(new Font(paragraphProperties.fontName, paragraphProperties.fontSize));
                                    var differenceToLineSpaceingInPoints = paragraphProperties.fontSize - fontInformation.ExternalLeadingPoint;
                                    _configs[job].ExportTraceListener.WriteLine("FontSize -> " + paragraphProperties.fontSize);
                                    _configs[job].ExportTraceListener.WriteLine("ExternalLeading -> " + fontInformation.ExternalLeadingPoint);

                                    if (differenceToLineSpaceingInPoints < 0)
                                    {
                                        newParagraphProperties.SpacingBetweenLines = paragraphProperties.fontSize;
                                    }
                                    else
                                    {
                                        newParagraphProperties.SpacingBetweenLines = differenceToLineSpaceingInPoints;
                                    }
                                    newParagraphProperties.LineSpacingRuleExact = true; // Line Spacing should be lineheight (assuming that the report was build with .NET!!!)
                                }
                                else
                                {
                                    // Every other line uses lineSpacingInPtFromFontSize as an
                                    // exact line spacing.
                                    newParagraphProperties.SpacingBetweenLines = paragraphProperties.lineSpacingInPtFromFontSize;
                                    newParagraphProperties.LineSpacingRuleExact = true; // Line Spacing should be lineheight (assuming that the report was build with .NET!!!)
                                }
                                // Font attributes, colour and horizontal alignment all come from
                                // the same structure, so every line from one call is formatted
                                // alike.
                                newParagraphProperties.PropertyFont.FontBold =
                                    paragraphProperties.fontBold;
                                newParagraphProperties.PropertyFont.FontColor =
                                    new HexColor(ColorTranslator.FromWin32((int)paragraphProperties.fontColor));
                                newParagraphProperties.PropertyFont.FontItalic =
                                    paragraphProperties.fontItalic;
                                newParagraphProperties.PropertyFont.FontName =
                                    paragraphProperties.fontName;
                                newParagraphProperties.PropertyFont.FontSize =
                                    paragraphProperties.fontSize; // in pt!
                                newParagraphProperties.PropertyFont.FontStrikeout =
                               paragraphProperties.fontStrikeout;
                                newParagraphProperties.PropertyFont.FontUnderline =
                                    paragraphProperties.fontUnderline;


                                newParagraphProperties.TextAlignment =
                                    paragraphProperties.horizontalAlignment;

                                // Paragraphs are added in line order to the area's collection and
                                // are serialized with the area in SaveTextArea.
                                _configs[job].TextAreas[textArea].Properties.Paragraphs.AddParagraph(newParagraphProperties);
                                currentLine++;
                            }
                        }
                        // True is returned even when no line produced a paragraph, for example for
                        // empty content.
                        returnValue = true;
                        _configs[job].ExportTraceListener.WriteLine("<<< AddParagraphToTextArea");
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Saves a text area to the current word page. This method can only be called once for each textarea!
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="textArea">Text Area Identifier</param>
        /// <returns></returns>
        public static bool SaveTextArea(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.I4)] int textArea)
        {
            var returnValue = false;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job) && _configs[job].TextAreas.ContainsKey(textArea))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> SaveTextArea");

                        // Serializes the area with all paragraphs added so far and appends it to
                        // the page that is current now. That page may be later than the one
                        // checked in AddTextArea.
                        _configs[job].CurrentWordPage.AppendElement(
                            _configs[job].TextAreas[textArea].Properties,
                            _configs[job].TextAreas[textArea].Serialize());
                        // Removing the id makes a second SaveTextArea, or any further
                        // AddParagraphToTextArea, for the same id return false.
                        _configs[job].TextAreas.Remove(textArea);
                        _configs[job].ExportTraceListener.WriteLine("Save -> OK");
                        returnValue = true;
                        _configs[job].ExportTraceListener.WriteLine("<<< SaveTextArea");

                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return returnValue;
        }

        #endregion

        #region Image

        /// <summary>
        /// Adds an image to the current word page
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="props">Predefined properties of the image</param>
        /// <returns></returns>
        public static bool AddImage(
            [MarshalAs(UnmanagedType.I4)] int job,
            IntPtr props)
        {
            var returnValue = false;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> Image");
                        var imageProperties =
                            (ImageProperties)Marshal.PtrToStructure(props, typeof(ImageProperties));
                        CheckPageNumber(job, imageProperties.pageNo);
                        var image = new WordImage();
                        image.Properties.Position.Set(
                            WordConverter.ConvertToEMUS(imageProperties.left),
                            WordConverter.ConvertToEMUS(imageProperties.top),
                            WordConverter.ConvertToEMUS(imageProperties.right - imageProperties.left),
                            WordConverter.ConvertToEMUS(imageProperties.bottom - imageProperties.top));
                        _configs[job].ExportTraceListener.WriteLine(image.Properties.Position);

                        // A border is applied only for a non-zero weight, using the same weight
                        // formula as shapes. AddImageToCell passes the weight unscaled.
                        if (imageProperties.borderWeight != 0)
                        {
                            image.Properties.StrokeWeight = (imageProperties.borderWeight / 10f) * 360000;
                            image.Properties.StrokeColor = new HexColor(ColorTranslator.FromWin32((int)imageProperties.borderColor));
                        }
                        // The page number and file name are stored as given; the file is not
                        // opened here.
                        image.PageNumber = imageProperties.pageNo;
                        image.Properties.FileName = imageProperties.fileName;
                        // The image properties receive the document's main part, which requires
                        // the document from CreateDocument.
                        image.Properties.MainDocumentPart = _configs[job].Document.GetDocumentPart();
                        // Pictures go through AppendPicture rather than AppendElement.
                        _configs[job].CurrentWordPage.AppendPicture(image.Properties, image.Serialize());
                        returnValue = true;
                        _configs[job].ExportTraceListener.WriteLine("<<< Image");
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return returnValue;
        }

        #endregion

        #region Table

        /// <summary>
        /// Adds a new table to the report and returns its identifier
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="linkMode">Determines, if the table is simply added or if it is linked with another table (based on tablename)</param>
        /// <param name="floatingTableMode">Determines, if the table is added as new floating table or not</param>
        /// <param name="reportContainerId">Unique identifier for each List &amp; Label table</param>
        /// <param name="props">Predefined table properties</param>
        /// <param name="nOtherTableToSave">Determines, if another table has to be saved because of a floating table</param>
        /// <returns></returns>
        public static long AddTable(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.I4)] int linkMode,
            [MarshalAs(UnmanagedType.I4)] int floatingTableMode,
            [MarshalAs(UnmanagedType.LPWStr)] string reportContainerId,
            IntPtr props,
            IntPtr nOtherTableToSave)
        {
            long newTableId = 0;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> AddTable");
                        var tableProperties = (RectProperties)Marshal.PtrToStructure(props, typeof(RectProperties));
                        CheckPageNumber(job, tableProperties.pageNo);
                        // Every call creates a text box sized to the table rectangle. Whether that
                        // box starts a new WordTable or continues an earlier one is decided below
                        // from reportContainerId and floatingTableMode.
                        var textArea = new WordTextArea();

                        textArea.IsTableMode = true;
                        // Unlike other elements, table coordinates are divided by 1000 before
                        // ConvertToEMUS, and width and height are then enlarged by 1%. Example:
                        // left 20000 and right 120000 give 100, then 100 / 100 * 101 = 101.
                        double ddWidth = ((tableProperties.right - tableProperties.left) / 1000f);
                        double ddHeight = ((tableProperties.bottom - tableProperties.top) / 1000f);
                        ddWidth = (ddWidth / 100f * 101f);
                        ddHeight = (ddHeight / 100f * 101f);

                        textArea.Properties.Position.Set(
                            WordConverter.ConvertToEMUS(tableProperties.left / 1000f),
                            WordConverter.ConvertToEMUS(tableProperties.top / 1000f)
                            , WordConverter.ConvertToEMUS(ddWidth),
                            WordConverter.ConvertToEMUS(ddHeight));

                        _configs[job].ExportTraceListener.WriteLine(textArea.Properties.Position);
                        var lineColor = ColorTranslator.FromWin32((int)tableProperties.borderColorLeft);
                        textArea.Properties.StrokeColor.Set(lineColor.R, lineColor.G, lineColor.B);
                        // The border weight is used as passed, without the /10 * 360000 scaling
                        // applied to shapes.
                        textArea.Properties.StrokeWeight = tableProperties.borderWeightLeft; 
                        textArea.Properties.FillType = tableProperties.fillPattern;

                        switch (tableProperties.fillPattern)
                        {
                            case (int)FillPattern.FillPatternSolid:
                                {
                                    textArea.Properties.PropertyFill.FillType = FillTypeValues.Solid;
                                    textArea.Properties.PropertyFill.FillColor =
                                        new HexColor(ColorTranslator.FromWin32((int)tableProperties.backgroundFillPatternColor));
                                    break;
                                }

                            case (int)FillPattern.FillPatternTranslucent:
                            case (int)FillPattern.FillPatternOpaque:
                                {
                                    textArea.Properties.PropertyFill.FillType = FillTypeValues.GradientHorizontal;
                                    textArea.Properties.PropertyFill.FillColor =
                                        new HexColor(ColorTranslator.FromWin32((int)tableProperties.backgroundFillPatternColor));
                                    textArea.Properties.PropertyFill.FillColor2 =
                                        new HexColor(ColorTranslator.FromWin32((int)tableProperties.foregroundFillPatternColor));
                                    break;
                                }
                        }

                        // Only a value of 1 marks the text area as floating, while the branch
                        // below treats any non-zero value as floating.
                        textArea.Properties.FloatingTableMode = (floatingTableMode == 1);
                        _configs[job].ExportTraceListener.WriteLine("FloatingTableMode -> " + textArea.Properties.FloatingTableMode);

                        // TableCount grows on every call, including calls that only link a text
                        // box to an existing table, so a job's table ids need not be contiguous.
                        _configs[job].TableCount = Interlocked.Increment(ref _configs[job].TableCount);
                        _configs[job].ExportTraceListener.WriteLine("TableCount -> " + _configs[job].TableCount);
                        _configs[job].ExportTraceListener.WriteLine("LinkMode -> " + linkMode);
                        // The incoming linkMode is discarded. It becomes 1 when this container id
                        // already has a table in this job, and 0 otherwise.
                        if (_configs[job].LastTableIds.ContainsKey(reportContainerId))
                        {
                            linkMode = 1;
                        }
                        else
                        {
                            linkMode = 0;
                        }

                        var tableId = 0;
                        _configs[job].ExportTraceListener.WriteLine("reportContainerId -> " + reportContainerId);
                        var table = new WordTable();
                        // A new table starts for the first text box of a container and for every
                        // call with floatingTableMode 0. Example: three calls for container "A"
                        // with floating mode 1 give table 1 and then two linked boxes with
                        // sequences 1 and 2, and all three return 1. With floating mode 0 the same
                        // calls return 1, 2 and 3.
                        if (linkMode == 0 || (floatingTableMode == 0)) // floatingtablemode == 0 => This is needed to split multiple tables vertically lying behind each other. Each table needs its own textbox.
                        {
                            _configs[job].ExportTraceListener.WriteLine("Create New Table");
                            table.ReportContainerId = reportContainerId;
                            // The text box becomes the table's parent, and the table id stored on
                            // it serves the linked boxes that follow.
                            table.ParentTextArea = textArea; // Save Parent WordTextArea into WordTable
                            textArea.Properties.ReportContainerId = reportContainerId;
                            tableId = _configs[job].TableCount;
                            textArea.TableID = tableId; // Save TableID in TextArea so we can use it as the future parent
                            // Only the first table of a container is registered. Linked text boxes
                            // therefore always chain to that first table, even after later
                            // non-floating tables for the same container.
                            if (!_configs[job].LastTableIds.ContainsKey(reportContainerId))
                            {
                                _configs[job].LastTableIds.Add(reportContainerId, tableId);
                            }
                            if (!_configs[job].LastSequenceID.ContainsKey(tableId))
                            {
                                _configs[job].LastSequenceID.Add(tableId, 0);
                            }
                            // The container id is also registered with 0 in the calling thread's
                            // TextBoxId map, once per thread.
                            if (!TextBoxId.ContainsKey(reportContainerId))
                            {
                                TextBoxId.Add(reportContainerId, 0);
                            }
                            // The table is stored under TableCount, which equals tableId in this
                            // branch. AddRow, AddCell, SetGrid and SaveTable look it up by this
                            // id.
                            _configs[job].Tables.Add(_configs[job].TableCount, table);
                            // The text box is written to the page now through SerializeTextBox.
                            // Rows and cells are filled in later, and the table is serialized in
                            // SaveTable.
                            _configs[job].CurrentWordPage.AppendElement(table.ParentTextArea.Properties,
                                table.SerializeTextBox());
                        }
                        else
                        {
                            _configs[job].ExportTraceListener.WriteLine("Add to existing Table -> Floating Table Mode");
                            // Linked text box path: no WordTable is created and nothing is added
                            // to Tables, so the id returned is the parent table's.
                            textArea.LinkedTextBox = true;
                            tableId = _configs[job].LastTableIds[reportContainerId];
                            _configs[job].ExportTraceListener.WriteLine("ParentLinkTextBox -> " + tableId);
                            textArea.ParentLinkTextBox = tableId; // Save ParentLinkTextBox into current WordtextArea
                            // Sequence numbers per parent table start at 0 for the parent box, so
                            // linked boxes get 1, 2, 3 in call order.
                            var currentSequence = _configs[job].LastSequenceID[tableId];
                            currentSequence++;
                            _configs[job].ExportTraceListener.WriteLine("LinkTextBoxSequence -> " + currentSequence);
                            textArea.LinkTextBoxSequence = currentSequence; // Save Sequence in WordTextArea
                            _configs[job].LastSequenceID[tableId] = currentSequence;
                            _configs[job].ExportTraceListener.WriteLine("TableID -> " + tableId);
                            // Tells the host which existing table this box continues.
                            // nOtherTableToSave is written only in this branch; in the new-table
                            // branch the host's value stays as it was.
                            Marshal.WriteInt32(nOtherTableToSave, tableId);
                            _configs[job].CurrentWordPage.AppendElement(
                                textArea.Properties,
                                textArea.Serialize());
                        }
                        // Return value: the new table's id, or the parent table's id for a linked
                        // box. It stays 0 when the job is unknown.
                        newTableId = tableId;

                        _configs[job].ExportTraceListener.WriteLine("TableId -> " + tableId);
                        _configs[job].ExportTraceListener.WriteLine("<<< AddTable");
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return newTableId;
        }

        /// <summary>
        /// Adds a new row to a table that was prepared before
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="tableId">Table Identifier</param>
        /// <param name="useExactHeight">Determines, if the specified height of a row is exact or is a minimum</param>
        /// <param name="props">Predefined properties of the row</param>
        /// <returns></returns>
        public static long AddRow(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.I4)] int tableId,
            [MarshalAs(UnmanagedType.Bool)] bool useExactHeight,
            IntPtr props)
        {
            long newRowId = 0;
            lock (_lockForConfigs)
            {
                try
                {
                    // An unknown job or table id returns 0 without adding a row.
                    if (_configs.ContainsKey(job) &&
                        _configs[job].Tables.ContainsKey(tableId))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> Row");
                        var rectProperties =
                            (RectProperties)Marshal.PtrToStructure(props, typeof(RectProperties));

                        // The row is appended to the table. AddCell later reaches it as the last
                        // row through CurrentRow.
                        var newRow = _configs[job].Tables[tableId].AddRow();
                        newRow.HeightRuleValues = useExactHeight ? HeightRuleValues.Exact : HeightRuleValues.AtLeast;
                        double rowHeight = 0d;
						// An exact row takes the raw difference. A minimum-height row is scaled by
						// ScalingPercentageHeight as a percentage. Example with bottom 30000 and
						// top 10000: exact gives 20000, and a factor of 90 gives 300 * 90 - 100 *
						// 90 = 18000.
						if(useExactHeight) {
							rowHeight = rectProperties.bottom - rectProperties.top;
						}
						else {
							rowHeight = ((rectProperties.bottom / 100f) * _configs[job].ScalingPercentageHeight) - ((rectProperties.top / 100f) * _configs[job].ScalingPercentageHeight);
						}


						// Dividing by 1000 gives the value the log labels as millimetres, so 20000
						// becomes 20.
						newRow.RowHeight = rowHeight / 1000d;
						_configs[job].ExportTraceListener.WriteLine("Row height exact (mm): " + (rowHeight / 1000d));
						_configs[job].ExportTraceListener.WriteLine("Row height rounded (mm): " + newRow.RowHeight);
						// Resetting both flags lets the first cell of this row that has margins,
						// and the first with a top or bottom border, each shrink the row height
						// once.
						_configs[job].MarginSubstracted = false;
						_configs[job].BorderSubstracted = false;

						_configs[job].ExportTraceListener.WriteLine("<<< Row");
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }

            // newRowId is never changed, so callers receive 0 whenever no exception occurs.
            return newRowId;
        }

        /// <summary>
        /// Adds a new cell to a row that was prepared before
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="tableId">Table Identifier</param>
        /// <param name="props">Predefined properties of the cell</param>
        /// <returns></returns>
        public static long AddCell(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.I4)] int tableId,
            IntPtr props)
        {
            long newCell = 0;
            lock (_lockForConfigs)
            {
                try
                {
                    if (
                        _configs.ContainsKey(job) && _configs[job].Tables.ContainsKey(tableId))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> Cell");
                        _configs[job].ExportTraceListener.WriteLine(">>> TableID: " + tableId);

                        var rectProperties = (RectProperties)Marshal.PtrToStructure(props, typeof(RectProperties));
                        _configs[job].ExportTraceListener.WriteLine("Left: " + rectProperties.left);
                        _configs[job].ExportTraceListener.WriteLine("Right: " + rectProperties.right);
                        var tableRow = _configs[job].Tables[tableId];
                        // The cell goes into the row at index CurrentRow - 1, the row most
                        // recently added by AddRow. It also becomes LastTableCell, which later
                        // text, image and RTF calls fill.
                        _configs[job].LastTableCell = tableRow.Rows[(int)tableRow.CurrentRow - 1].AddCell();

						
						// The width is scaled by ScalingPercentageWidth and divided by 1000, like
						// the row height. Example: left 10000, right 50000 and a factor of 100
						// give 40000, so CellWidth is 40.
						double currentWidth = (rectProperties.right / 100f * _configs[job].ScalingPercentageWidth) - (rectProperties.left / 100f * _configs[job].ScalingPercentageWidth);
                        _configs[job].LastTableCell.CellWidth.CellWidth = currentWidth / 1000d;
                        _configs[job].ExportTraceListener.WriteLine("Cell width (mm): " + (currentWidth / 1000d));

                        // This check runs on the new cell before the borders from rectProperties
                        // are copied in below, so it sees the cell's initial borders. Sizes are
                        // divided by 8, as WordprocessingML border sizes are eighths of a point,
                        // and then converted from points to millimetres.
                        if (_configs[job].LastTableCell.CellBorders.AnyXBorderSet())
                        {
                            if (_configs[job].LastTableCell.CellBorders.BorderLeft.Size > 0)
                            {
                                _configs[job].LastTableCell.CellWidth.CellWidth -= UnitConverter.PointToMM(_configs[job].LastTableCell.CellBorders.BorderLeft.Size / 8d); 
                            }

                            if (_configs[job].LastTableCell.CellBorders.BorderRight.Size > 0)
                            {
                             _configs[job].LastTableCell.CellWidth.CellWidth -= UnitConverter.PointToMM(_configs[job].LastTableCell.CellBorders.BorderRight.Size / 8d);
                            }
                        }

                        _configs[job].ExportTraceListener.WriteLine("GridSpan: " + rectProperties.gridSpan);
                        _configs[job].ExportTraceListener.WriteLine("RowSpan: " + rectProperties.rowSpan);

                        // Each side's colour, type and size come straight from the structure. The
                        // border type number is cast to BorderValues and the weight to uint.
                        _configs[job].LastTableCell.CellBorders.BorderBottom.Color =
                            new HexColor(
                                ColorTranslator.FromWin32((int)rectProperties.borderColorBottom));
                        _configs[job].LastTableCell.CellBorders.BorderBottom.Type =
                            (DocumentFormat.OpenXml.Wordprocessing.BorderValues)rectProperties.borderTypeBottom;
                        _configs[job].LastTableCell.CellBorders.BorderBottom.Size =
                            (uint)rectProperties.borderWeightBottom;

                        _configs[job].LastTableCell.CellBorders.BorderLeft.Color =
                            new HexColor(
                                ColorTranslator.FromWin32((int)rectProperties.borderColorLeft));
                        _configs[job].LastTableCell.CellBorders.BorderLeft.Type =
                            (DocumentFormat.OpenXml.Wordprocessing.BorderValues)rectProperties.borderTypeLeft;
                        _configs[job].LastTableCell.CellBorders.BorderLeft.Size =
                            (uint)rectProperties.borderWeightLeft;

                        _configs[job].LastTableCell.CellBorders.BorderRight.Color =
                            new HexColor(
                                ColorTranslator.FromWin32((int)rectProperties.borderColorRight));
                        _configs[job].LastTableCell.CellBorders.BorderRight.Type =
                            (DocumentFormat.OpenXml.Wordprocessing.BorderValues)rectProperties.borderTypeRight;
                        _configs[job].LastTableCell.CellBorders.BorderRight.Size =
                            (uint)rectProperties.borderWeightRight;

                        _configs[job].LastTableCell.CellBorders.BorderTop.Color =
                            new HexColor(
                                ColorTranslator.FromWin32((int)rectProperties.borderColorTop));
                        _configs[job].LastTableCell.CellBorders.BorderTop.Type =
                            (DocumentFormat.OpenXml.Wordprocessing.BorderValues)rectProperties.borderTypeTop;
                        _configs[job].LastTableCell.CellBorders.BorderTop.Size =
                            (uint)rectProperties.borderWeightTop;

                        

                        _configs[job].LastTableCell.CellMargin.MarginLeft = rectProperties.marginLeft;
                        _configs[job].LastTableCell.CellMargin.MarginRight = rectProperties.marginRight;

                        if (rectProperties.marginTop == 0f)
                        {
                            _configs[job].LastTableCell.CellMargin.MarginTop = 0f;
                        }
                        else
                        {
                            _configs[job].LastTableCell.CellMargin.MarginTop = rectProperties.marginTop;
                        }
                        _configs[job].LastTableCell.CellMargin.MarginBottom = rectProperties.marginBottom;

                        if (rectProperties.marginLeft > 0f || rectProperties.marginRight > 0f)
                        {
                            _configs[job].ExportTraceListener.WriteLine("Margin Left or Right found -> Current Cell Width: " + _configs[job].LastTableCell.CellWidth.CellWidth);
                            _configs[job].ExportTraceListener.WriteLine("Margin Left or Right found -> After Cell Width: " + _configs[job].LastTableCell.CellWidth.CellWidth);
                        }

                        _configs[job].LastTableCell.CellMargin.MarginLeft = rectProperties.marginLeft; 
                        _configs[job].LastTableCell.CellMargin.MarginRight = rectProperties.marginRight; 


                        // Only the first cell of a row that has any margin reduces the row height,
                        // by its own top plus bottom margin. Example: a row height of 10 with top
                        // 0.5 and bottom 0.5 becomes 9.
                        if (!_configs[job].MarginSubstracted &&
                            ((_configs[job].LastTableCell.CellMargin.MarginTop > 0) ||
                             (_configs[job].LastTableCell.CellMargin.MarginBottom > 0) ||
                             (_configs[job].LastTableCell.CellMargin.MarginLeft > 0) ||
                             (_configs[job].LastTableCell.CellMargin.MarginRight > 0)))
                        {
                            var margin = _configs[job].LastTableCell.CellMargin.MarginTop
                                         + _configs[job].LastTableCell.CellMargin.MarginBottom;
                            tableRow.Rows[(int)tableRow.CurrentRow - 1].RowHeight -= margin;
                            tableRow.Rows[(int)tableRow.CurrentRow - 1].RowHeight =
                                tableRow.Rows[(int)tableRow.CurrentRow - 1].RowHeight;
                            _configs[job].MarginSubstracted = true;
                        }
                        else
                        {
                            // Every other cell ends with top and bottom margins of 0, including
                            // cells that have margins but come after the first such cell in the
                            // row. Left and right margins are kept.
                            _configs[job].LastTableCell.CellMargin.MarginTop = 0; 
                            _configs[job].LastTableCell.CellMargin.MarginBottom = 0;
                        }

                        // Once per row, the first cell with a top or bottom border reduces the row
                        // height by the thicker of the two, converted to millimetres. This check
                        // sees the borders copied above. Example: a highest size of 8 gives 8 / 8
                        // = 1 point, about 0.35 mm.
                        if (_configs[job].BorderSubstracted == false &&
                            _configs[job].LastTableCell.CellBorders.AnyYBorderSet())
                        {
                            _configs[job].ExportTraceListener.WriteLine("BorderTop: " +
                                                                        _configs[job].LastTableCell.CellBorders.
                                                                            BorderTop.Size);
                            _configs[job].ExportTraceListener.WriteLine("BorderBottom: " +
                                                                        _configs[job].LastTableCell.CellBorders.
                                                                            BorderBottom.Size);
                            _configs[job].ExportTraceListener.WriteLine("GetHighestBorder: " +
                                                                        _configs[job].LastTableCell.CellBorders.
                                                                            GetHighestYBorder());
                            _configs[job].ExportTraceListener.WriteLine("Before: " +
                                                                        tableRow.Rows[(int)tableRow.CurrentRow - 1].
                                                                            RowHeight);


                            _configs[job].ExportTraceListener.WriteLine("GetHighestBorder / 8: " + (_configs[job].LastTableCell.CellBorders.
                            GetHighestYBorder() / 8d));
                            _configs[job].ExportTraceListener.WriteLine("BorderSize: " + UnitConverter.PointToMM(_configs[job].LastTableCell.CellBorders.
                                                                            GetHighestYBorder() / 8d));

                            tableRow.Rows[(int)tableRow.CurrentRow - 1].RowHeight -= UnitConverter.PointToMM(
                                                                                 _configs[job].LastTableCell.CellBorders.
                                                                                     GetHighestYBorder() / 8d);
                            _configs[job].ExportTraceListener.WriteLine("After: " +
                                                                        tableRow.Rows[(int)tableRow.CurrentRow - 1].
                                                                            RowHeight);
                            _configs[job].BorderSubstracted = true;
                        }

                        // Cell shading is set only for fill pattern 17 with a non-zero colour.
                        // Other patterns, and a colour of 0, leave the cell colour untouched.
                        if (rectProperties.fillPattern == 17)
                        {
							if(rectProperties.backgroundFillPatternColor != 0) {
								_configs[job].LastTableCell.CellColor.Color = new HexColor(ColorTranslator.FromWin32((int)rectProperties.backgroundFillPatternColor));
							}
						}
                        // GridSpan is copied as given; the number of grid columns the cell covers
                        // depends on the grid from SetGrid.
                        _configs[job].LastTableCell.GridSpan = rectProperties.gridSpan;

                        _configs[job].ExportTraceListener.WriteLine("rectProperties.rowSpan: " + rectProperties.rowSpan);

                        // A positive rowSpan starts a vertical merge; otherwise the verticalMerge
                        // flag continues one. Cells with neither keep their default merge state,
                        // and horizontalMerge is only logged.
                        if (rectProperties.rowSpan > 0)
                        {
                            _configs[job].LastTableCell.VerticalMerge = WordTableCell.MergeState.Start;
                        }
                        else if (rectProperties.verticalMerge)
                        {
                            _configs[job].LastTableCell.VerticalMerge = WordTableCell.MergeState.Continue;
                        }
                        _configs[job].ExportTraceListener.WriteLine("Horizontal Merge: " + rectProperties.horizontalMerge);
                        _configs[job].ExportTraceListener.WriteLine("Vertical Merge: " + rectProperties.verticalMerge);

                        // Cells records, per row number, each cell together with its left and
                        // right edge in Word coordinates. SaveTable clears it after serializing a
                        // table.
                        if (_configs[job].Cells.ContainsKey(tableRow.CurrentRow))
                        {
                            _configs[job].Cells[tableRow.CurrentRow].Add(
                                _configs[job].LastTableCell,
                                new KeyValuePair<double, double>(
                                    WordConverter.ConvertToWordCoordinates(rectProperties.left),
                                    WordConverter.ConvertToWordCoordinates(rectProperties.right)));
                        }
                        else
                        {
                            var newCoordinates = new Dictionary<WordTableCell, KeyValuePair<double, double>>();
                            newCoordinates.Add(
                                _configs[job].LastTableCell,
                                new KeyValuePair<double, double>(
                                    WordConverter.ConvertToWordCoordinates(rectProperties.left),
                                    WordConverter.ConvertToWordCoordinates(rectProperties.right)));
                            _configs[job].Cells.Add(tableRow.CurrentRow, newCoordinates);
                        }

                        // CellCoordinates collects every distinct edge position of the cells;
                        // SaveTable sorts it. Exact double equality decides what counts as a
                        // duplicate.
                        if (!_configs[job].CellCoordinates.Contains(
                            WordConverter.ConvertToWordCoordinates(rectProperties.left)))
                        {
                            _configs[job].CellCoordinates.Add(
                                WordConverter.ConvertToWordCoordinates(rectProperties.left));
                        }

                        if (!_configs[job].CellCoordinates.Contains(
                            WordConverter.ConvertToWordCoordinates(rectProperties.right)))
                        {
                            _configs[job].CellCoordinates.Add(
                                WordConverter.ConvertToWordCoordinates(rectProperties.right));
                        }

                        _configs[job].ExportTraceListener.WriteLine("<<< Cell");
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }

            // newCell is never assigned, so the method returns 0; callers reach the cell through
            // LastTableCell.
            return newCell;
        }

        /// <summary>
        /// Determines the grid layout of a table. Use this only, if the grid layout changes or is not determineable! 
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="tableID">Table Identifier</param>
        /// <param name="arraySize">Size of the grid elements</param>
        /// <param name="props">Predefined properties of the grid</param>
        public static void SetGrid(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.I4)] int tableID,
            [MarshalAs(UnmanagedType.I4)] int arraySize,
            IntPtr props)
        {
            try
            {
                if (_configs.ContainsKey(job) &&
                    _configs[job].Tables.ContainsKey(tableID))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> SetGrid");
                    // arraySize doubles are copied from props, so props must point to at least
                    // that many values. An arraySize of 0 gives an empty list, and a negative size
                    // throws.
                    double[] cellPositions = new double[arraySize];
                    Marshal.Copy(props, cellPositions, 0, arraySize);
                    var gridElements = cellPositions.ToList();
                    var tableRow = _configs[job].Tables[tableID];
                    // The table's grid is replaced only when IsSameGridList reports a difference;
                    // otherwise the existing grid stays.
                    if (!tableRow.IsSameGridList(gridElements))
                    {
                        tableRow.ClearGridList();
                        var itemsCount = gridElements.Count;
                        for (int i = 0; i < itemsCount; i++)
                        {
                            _configs[job].ExportTraceListener.WriteLine("Before Value: " + gridElements[i]);
                            // Each position is divided by 1000 to millimetres and then converted
                            // to dxa. Example: 25400 gives 25.4 mm, which is 1440 dxa (twentieths
                            // of a point, 1440 per inch).
                            gridElements[i] = UnitConverter.MillimeterToDxa((gridElements[i] / 1000d));
                            _configs[job].ExportTraceListener.WriteLine("After Value: " + gridElements[i] + "");
                        }

                        tableRow.SetGridList(gridElements);
                    }
                    _configs[job].ExportTraceListener.WriteLine("<<< SetGrid");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
        }

        /// <summary>
        /// Adds a line of text to the current active cell with a predefined scalingfactor
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="text">Content text of the line</param>
        /// <param name="scalingFactor">Predefined scalingfactor</param>
        /// <returns></returns>
        public static long AddLineProperty(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.LPWStr)]string text,
            [MarshalAs(UnmanagedType.R8)]double scalingFactor)
        {
            long ret = 0;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> AddLinePropertiesToCell");
                        _configs[job].ExportTraceListener.WriteLine(">>> text: " + text + "Scaling Factor: " + scalingFactor);
                        // Lines are only buffered here, and the method returns 0. Nothing reaches
                        // a cell until WriteLineProperties formats all buffered lines with one
                        // paragraph structure and clears the buffer.
                        _configs[job].linePropertiesDictionary.Add(new KeyValuePair<string, double>(text, scalingFactor));
                        _configs[job].ExportTraceListener.WriteLine("<<< AddLinePropertiesToCell");
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return ret;
        }

       /// <summary>
       /// Writes all previously added lines of text to the current active cell with additionally specified paragraph properties
       /// </summary>
       /// <param name="job">Unique Job Identifier</param>
       /// <param name="props">Predefined properties of the paragraph</param>
       /// <returns></returns>
        public static long WriteLineProperties(
            [MarshalAs(UnmanagedType.I4)] int job,
            IntPtr props)
        {
            long newCell = 0;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        var paragraphProperties = (ParagraphProperties)Marshal.PtrToStructure(props, typeof(ParagraphProperties));
                        var wordPropertiesParagraph = new WordPropertyParagraphs();
						// Example: lineSpacingInPtFromFontSize 12 and lineSpacingInPt 2 give 14.
						// Zero or negative extra spacing leaves 12.
						if(paragraphProperties.lineSpacingInPt > 0) {
							wordPropertiesParagraph.LineSpacingInPoints = paragraphProperties.lineSpacingInPtFromFontSize + paragraphProperties.lineSpacingInPt;
						}
						else {
							wordPropertiesParagraph.LineSpacingInPoints = paragraphProperties.lineSpacingInPtFromFontSize;
						}
						// The auto-mode flag is passed on as given, next to the point value above.
						wordPropertiesParagraph.UseAutoModeForLineSpacing = paragraphProperties.autoModeForLineSpacing;
						_configs[job].ExportTraceListener.WriteLine("Content: " + paragraphProperties.content);
                        _configs[job].ExportTraceListener.WriteLine("LineSpacing: " + wordPropertiesParagraph.LineSpacingInPoints);

                        // Each buffered line becomes one paragraph with the shared font settings.
                        // Unlike AddTextToCell, the buffered text is used without
                        // RemoveInvalidXmlChars.
                        foreach (var keyValue in _configs[job].linePropertiesDictionary)
                        {
                            var newParagraphProperties = new WordTextParagraph();
                            newParagraphProperties.Content = keyValue.Key;
                            newParagraphProperties.PropertyFont.FontBold =
                                paragraphProperties.fontBold;
                            newParagraphProperties.PropertyFont.FontColor =
                                new HexColor(ColorTranslator.FromWin32((int)paragraphProperties.fontColor));
                            newParagraphProperties.PropertyFont.FontItalic =
                                paragraphProperties.fontItalic;
                            newParagraphProperties.PropertyFont.FontName =
                                paragraphProperties.fontName;
                            newParagraphProperties.PropertyFont.FontSize =
                                paragraphProperties.fontSize;
                            newParagraphProperties.PropertyFont.FontStrikeout =
                                paragraphProperties.fontStrikeout;
                            newParagraphProperties.PropertyFont.FontUnderline =
                                paragraphProperties.fontUnderline;
                            newParagraphProperties.TextAlignment =
                                paragraphProperties.horizontalAlignment;

							// A zero factor leaves spacing unset. Any other factor has 0.1 added,
							// is rounded with RoundToCeiling and is used for both paragraph and
							// font spacing.
							if(keyValue.Value != 0) {
								_configs[job].ExportTraceListener.WriteLine("Scaling Factor: " + keyValue.Value);
								_configs[job].ExportTraceListener.WriteLine("unitconverter.RoundValue: " + UnitConverter.RoundToCeiling(keyValue.Value));
								newParagraphProperties.Spacing = UnitConverter.RoundToCeiling(keyValue.Value + 0.1);
                                newParagraphProperties.PropertyFont.Spacing = UnitConverter.RoundToCeiling(keyValue.Value + 0.1);
							}
							// -1 means no vertical alignment, and other values outside the three
							// cases are ignored. The alignment is set on LastTableCell once per
							// buffered line with the same value, so with an empty buffer it is not
							// set at all.
							if (paragraphProperties.verticalAlignment != -1)
                            {
                                switch (paragraphProperties.verticalAlignment)
                                {
                                    case (int)TextVerticalAlignmentNumbers.Top:
                                        {

                                            _configs[job].LastTableCell.VerticalAlignment.AlignmentValue
                                               = WordPropertyCellVerticalAlignment.AlignmentValues.Top;

                                            break;
                                        }
                                    case (int)TextVerticalAlignmentNumbers.Center:
                                        {
                                            _configs[job].LastTableCell.VerticalAlignment.AlignmentValue =
                                                WordPropertyCellVerticalAlignment.AlignmentValues.Center;
                                            break;
                                        }
                                    case (int)TextVerticalAlignmentNumbers.Bottom:
                                        {

                                            _configs[job].LastTableCell.VerticalAlignment.AlignmentValue =
                                                WordPropertyCellVerticalAlignment.AlignmentValues.Bottom;
                                            break;
                                        }
                                }
                            }
                            // A rotation of 90 adds one bottom-to-top text direction to the cell,
                            // and the GetFirstChild check stops later calls from adding a second
                            // one. Other rotation values are ignored.
                            if (paragraphProperties.rotation == 90 && _configs[job].LastTableCell.TableCellProperties.GetFirstChild<TextDirection>() == null)
                            {
                                _configs[job].ExportTraceListener.WriteLine("Rotation -> 90");
                                _configs[job].LastTableCell.TableCellProperties.Append(
                                    new TextDirection
                                    {
                                        Val = TextDirectionValues.BottomToTopLeftToRight
                                    });
                            }
                            wordPropertiesParagraph.AddParagraph(newParagraphProperties);
                        }

                        // The serialized paragraphs are added in order to LastTableCell, the cell
                        // from the latest AddCell.
                        foreach (var text in wordPropertiesParagraph.TableSerializeParagraph())
                        {
                            _configs[job].LastTableCell.AddObjectToCell(text);
                        }
                        // Clearing the buffer means each line from AddLineProperty is written
                        // once. If an exception occurs before this line, the lines stay buffered
                        // for the next call.
                        _configs[job].linePropertiesDictionary.Clear();
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return newCell;
        }

        /// <summary>
        /// Similar to AddLineProperty and WriteLineProperty except that it not only adds one line to the cell, but the complete text
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="props">Predefined properties of the paragraph</param>
        /// <returns></returns>
        public static long AddTextToCell(
            [MarshalAs(UnmanagedType.I4)] int job,
            IntPtr props)
        {
            long newCell = 0;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> AddTextToCell");
                        var paragraphProperties = (ParagraphProperties)Marshal.PtrToStructure(props, typeof(ParagraphProperties));
                        var wordPropertiesParagraph = new WordPropertyParagraphs();
						if(paragraphProperties.lineSpacingInPt > 0) {
							wordPropertiesParagraph.LineSpacingInPoints = paragraphProperties.lineSpacingInPtFromFontSize + paragraphProperties.lineSpacingInPt;
						}
						else {
							wordPropertiesParagraph.LineSpacingInPoints = paragraphProperties.lineSpacingInPtFromFontSize;
						}						
						wordPropertiesParagraph.UseAutoModeForLineSpacing = paragraphProperties.autoModeForLineSpacing;
						_configs[job].ExportTraceListener.WriteLine("Content: " + paragraphProperties.content);
						_configs[job].ExportTraceListener.WriteLine("LineSpacing: " + wordPropertiesParagraph.LineSpacingInPoints);
						// Line spacing is derived as in WriteLineProperties. The content is split
						// on '\n', and empty lines and lines equal to "dummy" are skipped.
						// Example: "A\ndummy\nB" gives two paragraphs, A and B.
						foreach (var text in (paragraphProperties.content.Split('\n')))
                        {
                            _configs[job].ExportTraceListener.WriteLine("Content -> " + text);
                            if (!String.IsNullOrEmpty(text) && text != "dummy")
                            {
                                var newParagraphProperties = new WordTextParagraph();
                                newParagraphProperties.Content = WordConverter.RemoveInvalidXmlChars(text);
                                newParagraphProperties.PropertyFont.FontBold =
                                    paragraphProperties.fontBold;
                                newParagraphProperties.PropertyFont.FontColor =
                                    new HexColor(ColorTranslator.FromWin32((int)paragraphProperties.fontColor));
                                newParagraphProperties.PropertyFont.FontItalic =
                                    paragraphProperties.fontItalic;
                                newParagraphProperties.PropertyFont.FontName =
                                    paragraphProperties.fontName;
                                newParagraphProperties.PropertyFont.FontSize =
                                    paragraphProperties.fontSize; // in pt!
                                newParagraphProperties.PropertyFont.FontStrikeout =
                                    paragraphProperties.fontStrikeout;
                                newParagraphProperties.PropertyFont.FontUnderline =
                                    paragraphProperties.fontUnderline;
                                newParagraphProperties.TextAlignment =
                                    paragraphProperties.horizontalAlignment;
                                // Vertical alignment and rotation are applied only when at least
                                // one line produces a paragraph.
                                if (paragraphProperties.verticalAlignment != -1)
                                {
                                    switch (paragraphProperties.verticalAlignment)
                                    {
                                        case (int)TextVerticalAlignmentNumbers.Top:
                                            {

                                                _configs[job].LastTableCell.VerticalAlignment.AlignmentValue
                                                   = WordPropertyCellVerticalAlignment.AlignmentValues.Top;

                                                break;
                                            }
                                        case (int)TextVerticalAlignmentNumbers.Center:
                                            {
                                                _configs[job].LastTableCell.VerticalAlignment.AlignmentValue =
                                                    WordPropertyCellVerticalAlignment.AlignmentValues.Center;
                                                break;
                                            }
                                        case (int)TextVerticalAlignmentNumbers.Bottom:
                                            {

                                                _configs[job].LastTableCell.VerticalAlignment.AlignmentValue =
                                                    WordPropertyCellVerticalAlignment.AlignmentValues.Bottom;
                                                break;
                                            }
                                    }
                                }
                                if (paragraphProperties.rotation == 90 && _configs[job].LastTableCell.TableCellProperties.GetFirstChild<TextDirection>() == null)
                                {
                                    _configs[job].ExportTraceListener.WriteLine("Rotation -> 90");
                                    _configs[job].LastTableCell.TableCellProperties.Append(
                                        new TextDirection
                                        {
                                            Val = TextDirectionValues.BottomToTopLeftToRight
                                        });
                                }
                                wordPropertiesParagraph.AddParagraph(newParagraphProperties);
                            }
                        }

                        // The paragraphs go straight into LastTableCell; the AddLineProperty
                        // buffer is neither read nor cleared.
                        foreach (var text in wordPropertiesParagraph.TableSerializeParagraph())
                        {
                            _configs[job].LastTableCell.AddObjectToCell(text);
                        }
                        _configs[job].ExportTraceListener.WriteLine("<<< AddTextToCell");

                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return newCell;
        }

        /// <summary>
        /// Adds a dummy to the current active cell so that a position can be replaced later (this is only necessary if list &amp; label 
        /// renders a textbox in a cell and word forbids the insertion of paragraphs/graphics in a cell that doesn't exist yet (eg. because it is added later))
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <returns></returns>
        public static long AddDummyToCell(
            [MarshalAs(UnmanagedType.I4)] int job)
        {
            long newCell = 0;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> AddDummyToCell");
                    // Adds one paragraph with empty content and font size 1 to LastTableCell. The
                    // method runs without _lockForConfigs and returns 0.
                    var wordPropertiesParagraph = new WordPropertyParagraphs();
					var newParagraphProperties = new WordTextParagraph { PropertyFont = { FontSize = 1 } };
					newParagraphProperties.Content = "";
                    wordPropertiesParagraph.AddParagraph(newParagraphProperties);
                    foreach (var text in wordPropertiesParagraph.TableSerializeParagraph())

                    {
                        _configs[job].LastTableCell.AddObjectToCell(text);
                    }

                    _configs[job].ExportTraceListener.WriteLine("<<< AddDummyToCell");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return newCell;
        }

        /// <summary>
        /// Adds an image to the current cell and uses the cell properties inclusive its positions
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="props">Predefined properties of the image</param>
        /// <returns></returns>
        public static long AddImageToCell(
            [MarshalAs(UnmanagedType.I4)] int job,
            IntPtr props)
        {
            long newImage = 0;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        _configs[job].ExportTraceListener.WriteLine(">>> AddImageToCell");
                        var imageProperties =
                            (ImageProperties)Marshal.PtrToStructure(props, typeof(ImageProperties));
                        // The image gets a position from the structure even though it is placed in
                        // a cell. No page check runs for it.
                        var image = new WordImage();
                        image.Properties.Position.Set(
                            WordConverter.ConvertToEMUS(imageProperties.left),
                            WordConverter.ConvertToEMUS(imageProperties.top),
                            WordConverter.ConvertToEMUS(imageProperties.right - imageProperties.left),
                            WordConverter.ConvertToEMUS(imageProperties.bottom - imageProperties.top));
                        _configs[job].ExportTraceListener.WriteLine(image.Properties.Position);

                        if (imageProperties.borderWeight != 0)
                        {
                            // Here the border weight is passed unscaled, unlike in AddImage.
                            image.Properties.StrokeWeight = imageProperties.borderWeight;
                            image.Properties.StrokeColor = new HexColor(ColorTranslator.FromWin32((int)imageProperties.borderColor));
                        }
                        image.Properties.FileName = imageProperties.fileName;
                        image.Properties.IsGauge = imageProperties.isGauge;
                        // With InTable set, SerializeTable produces the in-cell form that is added
                        // to LastTableCell.
                        image.InTable = true;
                        image.Properties.MainDocumentPart = _configs[job].Document.GetDocumentPart();
                        _configs[job].LastTableCell.AddObjectToCell(image.SerializeTable());
                        // The top and bottom margins of the cell are cleared after the image is
                        // added, overriding what AddCell set.
                        _configs[job].LastTableCell.CellMargin.MarginTop = 0; 
                        _configs[job].LastTableCell.CellMargin.MarginBottom = 0; 
                        _configs[job].ExportTraceListener.WriteLine("<<< AddImageToCell");
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return newImage;
        }

        /// <summary>
        /// Saves a table
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="table">Table Identifier</param>
        /// <returns></returns>
        public static bool SaveTable(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.I4)] int table)
        {
            var returnValue = false;
            try
            {
                if (_configs.ContainsKey(job) && _configs[job].Tables.ContainsKey(table))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> SaveTable");
                    _configs[job].ExportTraceListener.WriteLine("TableID: " + table);
                    // CellCoordinates is sorted before serialization and is not cleared here.
                    // Cells is cleared after serialization.
                    _configs[job].CellCoordinates.Sort();
                    // The result of Serialize is not used. The table stays in Tables, so later
                    // calls with the same id still find it.
                    _configs[job].Tables[table].Serialize();
                    _configs[job].Cells.Clear();
                    returnValue = true;
                    _configs[job].ExportTraceListener.WriteLine("<<< SaveTable");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return returnValue;
        }
        #endregion

        #region RtfText
        /// <summary>
        /// Adds a new rtf text are to the report
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="fileName">File Name</param>
        /// <param name="props">Predefined properties of the text area</param>
        /// <returns></returns>
        public static long AddRtfText(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.LPWStr)] string fileName,
            IntPtr props)
        {
            long newTextArea = 0;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        // A missing file returns -1 without reading props; an unknown job returns
                        // 0.
                        if(File.Exists(fileName))
                        {
                        _configs[job].ExportTraceListener.WriteLine(">>> AddRtfText");
                        var rectProperties = (RectProperties)Marshal.PtrToStructure(props, typeof(RectProperties));
                        CheckPageNumber(job, rectProperties.pageNo);
                        var textArea = new WordTextArea();

                        // Position, outline and fill follow AddTextArea, except that the stroke
                        // weight is used unscaled.
                        textArea.Properties.Position.Set(
                            WordConverter.ConvertToEMUS(rectProperties.left),
                            WordConverter.ConvertToEMUS(rectProperties.top),
                            WordConverter.ConvertToEMUS(rectProperties.right - rectProperties.left),
                            WordConverter.ConvertToEMUS(rectProperties.bottom - rectProperties.top));
                        _configs[job].ExportTraceListener.WriteLine(textArea.Properties.Position);
                        var lineColor = ColorTranslator.FromWin32((int)rectProperties.borderColorLeft);
                        textArea.Properties.StrokeColor.Set(lineColor.R, lineColor.G, lineColor.B);
                        textArea.Properties.StrokeWeight = rectProperties.borderWeightLeft;
                        textArea.Properties.FillType = rectProperties.fillPattern;

                        switch (rectProperties.fillPattern)
                        {
                            case (int)FillPattern.FillPatternSolid:
                                {
                                    textArea.Properties.PropertyFill.FillType = FillTypeValues.Solid;
                                    textArea.Properties.PropertyFill.FillColor =
                                        new HexColor(ColorTranslator.FromWin32((int)rectProperties.backgroundFillPatternColor));
                                    break;
                                }

                            case (int)FillPattern.FillPatternTranslucent:
                            case (int)FillPattern.FillPatternOpaque:
                                {
                                    textArea.Properties.PropertyFill.FillType = FillTypeValues.GradientHorizontal;
                                    textArea.Properties.PropertyFill.FillColor =
                                        new HexColor(ColorTranslator.FromWin32((int)rectProperties.backgroundFillPatternColor));
                                    textArea.Properties.PropertyFill.FillColor2 =
                                        new HexColor(ColorTranslator.FromWin32((int)rectProperties.foregroundFillPatternColor));
                                    break;
                                }
                        }

                            // The RTF file's bytes are copied into a new alternative-format import
                            // part of the main document. The AltChunk refers to that part by its
                            // relationship id, so the RTF content is embedded in the package.
                            var newPart =
                                _configs[job].Document.GetDocumentPart().AddAlternativeFormatImportPart(
                                AlternativeFormatImportPartType.Rtf);
                            // The file is opened read-only, and the stream is closed right after
                            // its data has been fed into the part.
                            using (var fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read))
                            {
                                newPart.FeedData(fileStream);
                            }
                            var altChunkX = new AltChunk();
                            altChunkX.Id = _configs[job].Document.GetDocumentPart().GetIdOfPart(newPart);
                            // The altChunk is attached to the text area, which is serialized and
                            // appended at once without passing through TextAreas.
                            textArea.Properties.AltChunk = altChunkX;
                            _configs[job].CurrentWordPage.AppendElement(
                                textArea.Properties,
                                textArea.Serialize());

                            // TextAreaCount is not incremented here, so the value returned is the
                            // id from the last AddTextArea call, or 0 if there was none.
                            newTextArea = _configs[job].TextAreaCount;

                        _configs[job].ExportTraceListener.WriteLine("<<< AddRtfText");
                        }
                        else
                        {
                            newTextArea = -1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return newTextArea;
        }

        /// <summary>
        /// Adds a new rtf text are to the cell of a prepared table
        /// </summary>
        /// <param name="job">Unique Job Identifier</param>
        /// <param name="fileName">File Name</param>
        /// <returns></returns>
        public static long AddRtfText(
            [MarshalAs(UnmanagedType.I4)] int job,
            [MarshalAs(UnmanagedType.LPWStr)] string fileName)
        {
            long newTextArea = 0;
            lock (_lockForConfigs)
            {
                try
                {
                    if (_configs.ContainsKey(job))
                    {
                        // This overload targets the latest table cell: the RTF is imported the
                        // same way, and its altChunk is added to LastTableCell.
                        if (File.Exists(fileName))
                        {
                            _configs[job].ExportTraceListener.WriteLine(">>> AddRtfTextToCell");
                            var newPart =
                                _configs[job].Document.GetDocumentPart().AddAlternativeFormatImportPart(
                                AlternativeFormatImportPartType.Rtf);
                            using (var fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read))
                            {
                                newPart.FeedData(fileStream);
                            }
                            var altChunkX = new AltChunk();
                            altChunkX.Id = _configs[job].Document.GetDocumentPart().GetIdOfPart(newPart);
                            // The cell's top and bottom margins are cleared, and the row's height
                            // rule becomes AtLeast, so the row height acts as a minimum for the
                            // imported content.
                            _configs[job].LastTableCell.CellMargin.MarginTop = 0; 
                            _configs[job].LastTableCell.CellMargin.MarginBottom = 0; 
                            _configs[job].LastTableCell.ParentRow.HeightRuleValues = HeightRuleValues.AtLeast;
                            _configs[job].LastTableCell.AddObjectToCell(altChunkX);
                            _configs[job].ExportTraceListener.WriteLine("<<< AddRtfTextToCell");
                        }
                        else
                        {
                            newTextArea = -1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            // Returns 0 after an import and -1 when the file does not exist.
            return newTextArea;
        }
        #endregion

        #endregion


    }

}
