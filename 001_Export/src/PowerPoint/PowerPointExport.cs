/*
 * Exposes a set of static entry points that a native caller uses to build a PowerPoint
 * presentation step by step, keyed by an integer job id. JobOpenPP creates a
 * PowerPointExportConfig for a new id, and every later call looks that config up in the shared
 * _configs dictionary to reach its presentation, trace listener, progress manager and half-built
 * text areas and tables. Drawing data arrives as pointers to native structs, which are marshalled,
 * converted to presentation coordinates and inserted. Text areas and tables are built across
 * several calls and only inserted by PPSaveTextArea or PPSaveTable, and cell content always goes
 * into the cell most recently created by PPAddCell. Errors are written to the job's trace listener
 * when debugging is on and are then mostly rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using evrilix.ListLabel.Export.PowerPoint.Properties;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;

namespace evrilix.ListLabel.Export.PowerPoint
{
    /// <summary>
    /// Class to create a PowerPoint Document using OpenXML SDK for Microsoft Office.
    /// </summary>
    public sealed class PowerPointExport
    {
        /// <summary>
        /// Last job id handed out; JobOpenPP increments it, so ids grow by one per opened job and
        /// are never reused.
        /// </summary>
        static internal int _job = 0;

        /// <summary>
        /// Per-job state indexed by the id returned from JobOpenPP; JobClosePP removes the entry
        /// again.
        /// </summary>
        static internal Dictionary<int, PowerPointExportConfig> _configs = new Dictionary<int, PowerPointExportConfig>();
        /// <summary>
        /// Lock object guarding _configs in JobOpenPP, CreatePresentation and LogExceptionDetails;
        /// the other entry points read _configs without taking it.
        /// </summary>
        static internal object _lockForConfigs = new object();

        // Private constructor to prevent creation of an instance
        private PowerPointExport() { }

        /// <summary>
        /// Writes the exception type and message, any inner exception, and the stack trace one line
        /// at a time to the job's trace listener. Nothing is written when the job has no config or
        /// its _debug flag is off. The lock is taken even when a caller already holds it, which C#
        /// monitors allow because they are reentrant on the same thread.
        /// </summary>
        internal static void LogExceptionDetails(Exception ex, int job)
        {
            lock (_lockForConfigs)
            {
                if (_configs.ContainsKey(job))
                {
                    if (_configs[job]._debug)
                    {
                        _configs[job].ExportTraceListener.WriteLine(string.Format(".NET: caught {0} ({1}).", ex.GetType().ToString(), ex.Message));
                        if (ex.InnerException != null)
                        {
                            _configs[job].ExportTraceListener.WriteLine(string.Format(".NET: inner Exception {0} ({1}).", ex.InnerException.GetType().ToString(), ex.InnerException.Message));
                        }

                        _configs[job].ExportTraceListener.WriteLine(".NET: Stack Trace:");
                        // Splitting on '\n' writes each stack frame as its own trace line.
                        var stackTraceLines = ex.StackTrace.Split('\n');
                        foreach (var line in stackTraceLines)
                        {
                            _configs[job].ExportTraceListener.WriteLine(line);
                        }
                    }
                }
            }
        }

        ///<summary>
        ///Returns the next free job identifier.
        ///</summary>
        ///<returns>
        ///A job identifier
        ///</returns>        
        ///<remarks>
        ///The first call to JobOpenPP() returns 1 for that identifier. On failure, JobOpenPP() returns -1.
        ///</remarks>
        public static long JobOpenPP([MarshalAs(UnmanagedType.Bool)] bool debug)
        {
            // The whole open sequence runs under the lock, so two callers cannot receive the same
            // id or add to _configs concurrently.
            lock (_lockForConfigs)
            {
                try
                {
                    _job = Interlocked.Increment(ref _job);

                    // The assembly resolver is registered only on the first job, so later jobs do
                    // not add the handler again.
                    if (_job == 1)  //First call of JobOpenPP()
                    {
                        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(currentDomain_AssemblyResolve);
                    }

                    // A fresh config is created per job, carrying the debug flag that
                    // LogExceptionDetails checks.
                    _configs.Add(_job, new PowerPointExportConfig(debug));

                    if (_configs.ContainsKey(_job))
                    {
                        _configs[_job].ExportTraceListener.WriteLine("JobOpen SUCEEDED PowerPoint -> " + _job);
                    }

                    if (!_configs.ContainsKey(_job) || _job <= 0)
                    {
                        _configs[_job].ExportTraceListener.WriteLine("JobOpen -> FAILED");
                    }

                    return _job;
                }
                catch (Exception ex)
                {
                    // The nested lock inside LogExceptionDetails does not deadlock because this
                    // thread already owns _lockForConfigs.
                    LogExceptionDetails(ex, _job);
                    return -1;
                }
            }
        }

        private static Assembly currentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // This handler is called only when the common language runtime tries to bind to the assembly and fails.
            if (args.Name.IndexOf(',') > 0)
            {
                // IndexOf(',') > 0 also rules out a name that starts with a comma, so the
                // substring always has at least one character.
                IntPtr h = NativeMethods.LoadLibrary(args.Name.Substring(0, args.Name.IndexOf(',')) + ".dll");

                // A zero handle means LoadLibrary could not find or load the module, so the
                // handler falls through to null.
                if (h != IntPtr.Zero)
                {
                    // The path buffer holds 256 characters; GetModuleFileName fills at most
                    // path.Capacity characters into it.
                    System.Text.StringBuilder path = new System.Text.StringBuilder(256);
                    NativeMethods.GetModuleFileName(h, path, path.Capacity);
                    return Assembly.LoadFile(path.ToString());
                }
            }
            // Returning null tells the runtime this handler could not supply the assembly, so the
            // original load failure stands.
            return null;
        }

        /// <summary>
        /// Ends a job: logs, disposes its trace listener, drops the progress manager reference and
        /// removes the config, so every later call with this id fails the ContainsKey checks.
        /// </summary>
        public static void JobClosePP([MarshalAs(UnmanagedType.I4)] int job)
        {
            try
            {
                // For an unknown id the indexer throws KeyNotFoundException, which the catch
                // passes to LogExceptionDetails; since that job has no config, nothing is written
                // and the call returns quietly.
                _configs[job].ExportTraceListener.WriteLine("JobClose SUCEEDED PowerPoint -> " + job);
                _configs[job].ExportTraceListener.Dispose();
                _configs[job].ProgressManager = null;
                _configs.Remove(job);
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
            }
        }

        /// <summary>
        /// Attaches a progress manager object supplied as IUnknown and registers a progress section
        /// for it.
        /// </summary>
        public static void PPSetProgressManager([MarshalAs(UnmanagedType.I4)] int job, [MarshalAs(UnmanagedType.IUnknown)] object progressManager)
        {
            try
            {
                // The job is indexed before the ContainsKey check, so an unknown id throws here
                // and the exception is logged and rethrown.
                _configs[job].ExportTraceListener.WriteLine("PPSetProgressManager");

                if (_configs.ContainsKey(job))
                {
                    // The cast to ILlProgressManager throws InvalidCastException if the object
                    // does not implement that interface; a null argument stays null and skips the
                    // section setup.
                    _configs[job].ProgressManager = (ILlProgressManager)progressManager;

                    if (_configs[job].ProgressManager != null)
                    {
                        // Addition of a section to display progress. Pass the maximum possible progress
                        _configs[job].ProgressManager.AddProgressSection(10, ref _configs[job].ProgressManagerId);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
        }

        /// <summary>
        /// Creates the PowerPointPresentation for a job at the given path. It returns true on
        /// success, false when the job is unknown, the path is null or empty, or the file cannot be
        /// created because of an IOException.
        /// </summary>
        public static bool CreatePresentation([MarshalAs(UnmanagedType.I4)] int job, [MarshalAs(UnmanagedType.LPWStr)] string path)
        {
            lock (_lockForConfigs)
            {
                try
                {
                    // Both conditions must hold before anything is created; otherwise control
                    // drops to the failure logging and the final return false.
                    if (_configs.ContainsKey(job) && !string.IsNullOrEmpty(path))
                    {
                        _configs[job].ExportTraceListener.WriteLine("CreatePresentation Path -> " + path);
                        try
                        {
                            // Only IOException is handled locally; any other exception from the
                            // constructor goes to the outer catch and is rethrown.
                            _configs[job].Presentation = new PowerPointPresentation(path);
                            _configs[job].ExportTraceListener.WriteLine("CreatePresentation SUCCEEDED -> " + path + " Job -> " + job);
                            return true;
                        }
                        catch (IOException ex)
                        {
                            LogExceptionDetails(ex, job);
                            _configs[job].ExportTraceListener.WriteLine("CreatePresentation FAILED -> " + path + " Job -> " + job);

                            // Get a DirectorySecurity object that represents the current state of the Directory.
                            DirectorySecurity dSecurity = Directory.GetAccessControl(Path.GetDirectoryName(path));

                            // Explicit and inherited rules are both included, with identities
                            // resolved to NTAccount names.
                            AuthorizationRuleCollection rules = dSecurity.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount));
                            foreach (FileSystemAccessRule printRule in rules)
                            {
                                string userName = printRule.IdentityReference.Value;
                                string userPermission = printRule.FileSystemRights.ToString();

                                // Each rule is traced as "identity:rights", one line per rule.
                                _configs[job].ExportTraceListener.WriteLine(userName + ":" + userPermission);
                            }
                            return false;
                        }
                    }

                    if (string.IsNullOrEmpty(path) || _job <= 0)
                    {
                        _configs[job].ExportTraceListener.WriteLine("CreatePresentation FAILED -> " + path + " Job -> " + job);
                    }
                }
                catch (Exception ex)
                {
                    LogExceptionDetails(ex, job);
                    throw;
                }
            }
            return false;
        }

        /// <summary>
        /// Saves the job's presentation and, if a progress manager was attached, reports the
        /// section as complete with 100. It returns false only for an unknown job; errors are
        /// logged and rethrown.
        /// </summary>
        public static bool SavePresentation([MarshalAs(UnmanagedType.I4)] int job)
        {
            bool res = false;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">> SavePresentation");
                    // Presentation is set by CreatePresentation, so that call has to come first
                    // for this job.
                    _configs[job].Presentation.SavePresentation();                    

                    if (_configs[job].ProgressManager != null)
                    {
                        _configs[job].ProgressManager.SetProgress(_configs[job].ProgressManagerId, 100, null);
                    }
                    _configs[job].ExportTraceListener.WriteLine("<< SavePresentation");
                    res = true;
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Adds a slide sized from the page dimensions, converted to presentation coordinates, and
        /// passes the animation value through unchanged.
        /// </summary>
        public static bool AddNewSlide([MarshalAs(UnmanagedType.I4)] int job, [MarshalAs(UnmanagedType.I4)] int pageWidth, [MarshalAs(UnmanagedType.I4)] int pageHeight, [MarshalAs(UnmanagedType.I4)] int animation)
        {
            bool res = false;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> AddNewSlide");
                    double slideWidth = PowerPointExportHelper.ConvertToPowerPointCoordinates(pageWidth);
                    double slideHeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(pageHeight);
                    try
                    {
                        // IOException is handled here like in CreatePresentation; other exceptions
                        // reach the outer catch and are rethrown.
                        _configs[job].Presentation.AddNewSlide(slideWidth, slideHeight, animation);
                        res = true;
                    }
                    catch (IOException ex)
                    {
                        LogExceptionDetails(ex, job);
                        _configs[job].ExportTraceListener.WriteLine("AddNewSlide FAILED Job -> " + job);

                        // The diagnostic ACL listing uses the directory of the presentation's own
                        // file path.
                        string filePath = Path.GetDirectoryName(_configs[job].Presentation.FilePath);

                        // Get a DirectorySecurity object that represents the current state of the Directory.
                        DirectorySecurity dSecurity = Directory.GetAccessControl(filePath);

                        AuthorizationRuleCollection rules = dSecurity.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount));
                        foreach (FileSystemAccessRule printRule in rules)
                        {
                            string userName = printRule.IdentityReference.Value;
                            string userPermission = printRule.FileSystemRights.ToString();

                            _configs[job].ExportTraceListener.WriteLine(userName + ":" + userPermission);
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Reads a RectProperties struct from the native pointer and inserts a rectangle shape into
        /// the presentation.
        /// </summary>
        public static bool PPAddRect([MarshalAs(UnmanagedType.I4)] int job, IntPtr props)
        {
            bool res = false;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> PPAddRect");

                    var rect = new PowerPointRect();
                    // PtrToStructure copies the native memory into a managed RectProperties, so
                    // props must point at a buffer with that struct's layout.
                    RectProperties val = (RectProperties)Marshal.PtrToStructure(props, typeof(RectProperties));

                    rect.Properties.FillType = val.fillPattern;
                    _configs[job].ExportTraceListener.WriteLine(">>> FillType " + val.fillPattern);

                    // Fill pattern 1 uses only the background color; patterns 2 and 3 also set a
                    // second color from the foreground color. Any other value stores FillType but
                    // sets no fill colors.
                    switch (val.fillPattern)
                    {
                        case 1:
                            {
                                // ColorTranslator.FromWin32 reads the value as a Win32 COLORREF
                                // with red in the low byte, so 0x0000FF becomes pure red.
                                rect.Properties.PropertyFill.FillColor = new HexColor(ColorTranslator.FromWin32((int)val.backgroundFillPatternColor));
                                break;
                            }
                        case 2:
                        case 3:
                            {
                                rect.Properties.PropertyFill.FillColor = new HexColor(ColorTranslator.FromWin32((int)val.backgroundFillPatternColor));
                                rect.Properties.PropertyFill.FillColor2 = new HexColor(ColorTranslator.FromWin32((int)val.foregroundFillPatternColor));
                                break;
                            }
                    }

                    // Only the left border of the struct is used for the stroke, and a zero weight
                    // leaves the stroke unset.
                    if (val.borderWeightLeft != 0)
                    {
                        rect.Properties.StrokeWeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.borderWeightLeft);
                        rect.Properties.StrokeColor = new HexColor(ColorTranslator.FromWin32((int)val.borderColorLeft));
                    }

                    double rectLeft = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left);
                    double rectTop = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.top);
                    // Width and height come from the edge differences. For example, left 100 and
                    // right 400 give a width of 300 before conversion.
                    double rectWidth = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.right - val.left);
                    double rectHeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.bottom - val.top);

                    rect.Properties.Position.Set(rectLeft, rectTop, rectWidth, rectHeight);
                    _configs[job].Presentation.InsertShape(rect);
                    res = true;

                    _configs[job].ExportTraceListener.WriteLine("<<< PPAddRect");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Reads an OvalProperties struct and inserts an ellipse. The fill follows the same pattern
        /// rules as PPAddRect, and the stroke color and weight are always applied from lineColor
        /// and lineWeight.
        /// </summary>
        public static bool PPAddOval([MarshalAs(UnmanagedType.I4)] int job, IntPtr props)
        {
            bool res = false;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> PPAddOval");

                    var oval = new PowerPointOval();
                    OvalProperties val = (OvalProperties)Marshal.PtrToStructure(props, typeof(OvalProperties));

                    oval.Properties.FillType = val.fillPattern;

                    switch (val.fillPattern)
                    {
                        case 1:
                            {
                                oval.Properties.PropertyFill.FillColor = new HexColor(ColorTranslator.FromWin32((int)val.backgroundFillPatternColor));
                                break;
                            }
                        case 2:
                        case 3:
                            {
                                oval.Properties.PropertyFill.FillColor = new HexColor(ColorTranslator.FromWin32((int)val.backgroundFillPatternColor));
                                oval.Properties.PropertyFill.FillColor2 = new HexColor(ColorTranslator.FromWin32((int)val.foregroundFillPatternColor));
                                break;
                            }
                    }

                    Color borderColor = ColorTranslator.FromWin32((int)val.lineColor);
                    // The stroke color is set from its separate red, green and blue channels, not
                    // through a HexColor.
                    oval.Properties.StrokeColor.Set(borderColor.R, borderColor.G, borderColor.B);
                    oval.Properties.StrokeWeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.lineWeight);

                    double ovalLeft = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left);
                    double ovalTop = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.top);
                    double ovalWidth = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.right - val.left);
                    double ovalHeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.bottom - val.top);

                    oval.Properties.Position.Set(ovalLeft, ovalTop, ovalWidth, ovalHeight);
                    _configs[job].Presentation.InsertShape(oval);
                    res = true;
                    _configs[job].ExportTraceListener.WriteLine("<<< PPAddOval");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Reads a LineProperties struct and inserts a line whose bounding box runs from (left,
        /// top) to (right, bottom), in the color given by lineColor.
        /// </summary>
        public static bool PPAddLine([MarshalAs(UnmanagedType.I4)] int job, IntPtr props)
        {
            bool res = false;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> PPAddLine");

                    LineProperties val = (LineProperties)Marshal.PtrToStructure(props, typeof(LineProperties));

                    Color color = ColorTranslator.FromWin32((int)val.lineColor);
                    _configs[job].ExportTraceListener.WriteLine("Color: " + val.lineColor);
                    _configs[job].ExportTraceListener.WriteLine("Color Red: " + color.R);
                    _configs[job].ExportTraceListener.WriteLine("Color Green: " + color.G);
                    _configs[job].ExportTraceListener.WriteLine("Color Blue: " + color.B);

                    var line = new PowerPointLine();

                    double lineLeft = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left);
                    double lineTop = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.top);

                    double lineWidth = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.right - val.left);
                    double lineHeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.bottom - val.top);

                    bool isSmaller = false;

                    // A line that rises from left to right has bottom above top, which makes the
                    // height negative. In that case the box starts at bottom, its height becomes
                    // top - bottom and the shape is flipped. For example, top 100 and bottom 40
                    // give a box top of 40, a height of 60 and HorizontalFlip set.
                    if (lineHeight < 0)
                    {
                        _configs[job].ExportTraceListener.WriteLine("Smaller!");
                        lineLeft = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left);
                        lineTop = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.bottom);

                        lineWidth = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.right - val.left);
                        lineHeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.top - val.bottom);
                        isSmaller = true;
                    }

                    _configs[job].ExportTraceListener.WriteLine("Width: " + lineWidth);
                    _configs[job].ExportTraceListener.WriteLine("Height: " + lineHeight);

                    line.Properties.Position.Set(lineLeft, lineTop, lineWidth, lineHeight);
                    line.Properties.Position.HorizontalFlip = isSmaller;
                    // The line color is carried in the fill color of the line properties.
                    line.Properties.PropertyFill.FillColor = new HexColor(color);
                    // lineWeight and lineType are copied as given, without coordinate conversion.
                    line.Properties.LineWeigth = val.lineWeight;
                    line.Properties.LineType = val.lineType;
                    _configs[job].Presentation.InsertLine(line);
                    res = true;
                    _configs[job].ExportTraceListener.WriteLine("<<< PPAddLine");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Builds a text box from a RectProperties struct but does not insert it yet. It stores the
        /// box in the job's TextAreas under a new id and returns that id, which
        /// PPAddParagraphToTextArea and PPSaveTextArea expect. For an unknown job it returns 0.
        /// </summary>
        public static long PPAddTextArea([MarshalAs(UnmanagedType.I4)] int job, IntPtr props)
        {
            long res = 0;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> TextArea");

                    RectProperties val = (RectProperties)Marshal.PtrToStructure(props, typeof(RectProperties));

                    var textArea = new PowerPointTextBox();

                    double textBoxLeft = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left);
                    double textBoxTop = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.top);
                    // The left border weight is subtracted from both width and height, so a 200 by
                    // 100 area with a border of 2 becomes 198 by 98 before conversion.
                    double textBoxWidth = PowerPointExportHelper.ConvertToPowerPointCoordinates((val.right - val.left) - val.borderWeightLeft);
                    double textBoxHeight = PowerPointExportHelper.ConvertToPowerPointCoordinates((val.bottom - val.top) - val.borderWeightLeft);

                    textArea.Properties.Position.Set(textBoxLeft, textBoxTop, textBoxWidth, textBoxHeight);

                    double strokeWeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.borderWeightLeft);
                    _configs[job].ExportTraceListener.WriteLine("StrokeWeight: " + strokeWeight);

                    Color color = ColorTranslator.FromWin32((int)val.borderColorLeft);
                    textArea.Properties.StrokeColor.Set(color.R, color.G, color.B);
                    textArea.Properties.StrokeWeight = strokeWeight;
                    
                    textArea.Properties.FillType = val.fillPattern;
                    
                    switch (val.fillPattern)
                    {
                        case 1:
                            {
                                textArea.Properties.PropertyFill.FillColor = new HexColor(ColorTranslator.FromWin32((int)val.backgroundFillPatternColor));
                                break;
                            }
                        case 2:
                        case 3:
                            {
                                textArea.Properties.PropertyFill.FillColor = new HexColor(ColorTranslator.FromWin32((int)val.backgroundFillPatternColor));
                                textArea.Properties.PropertyFill.FillColor2 = new HexColor(ColorTranslator.FromWin32((int)val.foregroundFillPatternColor));
                                break;
                            }
                    }
                    // The incremented counter is read back from the field on the next lines, so
                    // the returned value of Increment is discarded.
                    _ = Interlocked.Increment(ref _configs[job].TextAreaCount);
                    _configs[job].TextAreas.Add(_configs[job].TextAreaCount, textArea);

                    res = _configs[job].TextAreaCount;
                    _configs[job].ExportTraceListener.WriteLine("<<< TextArea");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Splits the struct's text into lines and appends one formatted paragraph per line to a
        /// text area created by PPAddTextArea. It returns false when the job or text area id is
        /// unknown.
        /// </summary>
        public static bool PPAddParagraphToTextArea([MarshalAs(UnmanagedType.I4)] int job, [MarshalAs(UnmanagedType.I4)] int textArea, IntPtr props)
        {
            bool res = false;
            try
            {
                // The struct is marshalled before the job and area checks, so props is read even
                // for ids that then return false.
                ParagraphProperties val = (ParagraphProperties)Marshal.PtrToStructure(props, typeof(ParagraphProperties));

                if (_configs.ContainsKey(job) && _configs[job].TextAreas.ContainsKey(textArea))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> AddParagraphToTextArea");

                    string[] lines = val.content.Split('\n');
                    foreach (var content in lines)
                    {
                        // Empty lines, including the empty piece after a trailing '\n', are
                        // skipped. Content "dummy" is not empty and is kept literally here, unlike
                        // in PPAddTextToCell.
                        if (string.IsNullOrEmpty(content) && content != "dummy")
                            continue;

                        PowerPointTextParagraph paragraph = new PowerPointTextParagraph();
                        paragraph.Content = content;

                        _configs[job].ExportTraceListener.WriteLine("Content -> " + paragraph.Content);

                        paragraph.PropertyFont.FontBold = val.fontBold;
                        paragraph.PropertyFont.FontColor = new HexColor(ColorTranslator.FromWin32((int)val.fontColor));
                        paragraph.PropertyFont.FontItalic = val.fontItalic;
                        paragraph.PropertyFont.FontName = val.fontName;
                        // ConvertFontSize turns the raw fontSize of the struct into the
                        // paragraph's font size.
                        paragraph.PropertyFont.FontSize = PowerPointExportHelper.ConvertFontSize(val.fontSize);
                        paragraph.PropertyFont.FontStrikeout = val.fontStrikeout;
                        paragraph.PropertyFont.FontUnderline = val.fontUnderline;
                        paragraph.TextAlignment = val.horizontalAlignment;
                        _configs[job].ExportTraceListener.WriteLine("Rotation -> " + val.rotation);
                        // Rotation is stored on the text area's paragraph collection rather than
                        // per paragraph, so every call overwrites it with the latest value.
                        _configs[job].TextAreas[textArea].Properties.Paragraphs.Rotation = val.rotation;

                        _configs[job].TextAreas[textArea].Properties.Paragraphs.AddParagraph(paragraph);
                    }

                    res = true;
                    _configs[job].ExportTraceListener.WriteLine("<<< AddParagraphToTextArea");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Inserts a finished text area into the presentation and removes it from TextAreas, so the
        /// same id cannot be saved or extended again.
        /// </summary>
        public static bool PPSaveTextArea([MarshalAs(UnmanagedType.I4)] int job, [MarshalAs(UnmanagedType.I4)] int textArea)
        {
            bool res = false;
            try
            {
                if (_configs.ContainsKey(job) && _configs[job].TextAreas.ContainsKey(textArea))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> SaveTextArea");
                    _configs[job].Presentation.InsertTextArea(_configs[job].TextAreas[textArea]);
                    _configs[job].TextAreas.Remove(textArea);
                    _configs[job].ExportTraceListener.WriteLine("Save -> OK");
                    res = true;
                    _configs[job].ExportTraceListener.WriteLine("<<< SaveTextArea");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Reads an ImageProperties struct and inserts a picture file at the converted rectangle,
        /// with an optional border.
        /// </summary>
        public static bool PPAddImage([MarshalAs(UnmanagedType.I4)] int job, IntPtr props)
        {
            bool res = false;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> PPAddImage");
                    
                    ImageProperties val = (ImageProperties)Marshal.PtrToStructure(props, typeof(ImageProperties));

                    var image = new PowerPointImage();

                    double imagePPLeft = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left);
                    double imagePPTop = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.top);
                    double imageWidth = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.right - val.left);
                    double imageHeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.bottom - val.top);

                    image.Properties.Position.Set(imagePPLeft, imagePPTop, imageWidth, imageHeight);

                    if(val.borderWeight != 0)
                    {
                        // The border weight is taken as given, without the coordinate conversion
                        // the rectangle edges receive.
                        image.Properties.StrokeWeight = val.borderWeight;
                        image.Properties.StrokeColor = new HexColor(ColorTranslator.FromWin32((int)val.borderColor));
                    }
                    image.Properties.FileName = val.fileName;
                    _configs[job].Presentation.InsertImage(image);
                    res = true;
                    _configs[job].ExportTraceListener.WriteLine("<<< PPAddImage");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Starts a table at the converted rectangle and stores it under a new id in Tables. The
        /// table is inserted into the presentation only by PPSaveTable; the returned id is what
        /// PPAddRow, PPAddCell, PPSetGrid and PPSaveTable look it up by.
        /// </summary>
        public static long PPAddTable([MarshalAs(UnmanagedType.I4)] int job, IntPtr props)
        {
            long res = 0;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> PPTable");

                    RectProperties val = (RectProperties)Marshal.PtrToStructure(props, typeof(RectProperties));

                    var table = new PowerPointTable();

                    double tableLeft = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left);
                    double tableTop = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.top);
                    double tableWidth = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.right - val.left);
                    double tableHeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.bottom - val.top);

                    // The raw, unconverted edge values are what get traced here.
                    _configs[job].ExportTraceListener.WriteLine("rectLeft -> " + val.left);
                    _configs[job].ExportTraceListener.WriteLine("rectTop -> " + val.top);
                    _configs[job].ExportTraceListener.WriteLine("rectWidth -> " + (val.right - val.left));
                    _configs[job].ExportTraceListener.WriteLine("rectHeight -> " + (val.bottom - val.top));

                    table.Position.Set(tableLeft, tableTop, tableWidth, tableHeight);
                    // ColNum is reset to 0 for each new table.
                    _configs[job].ColNum = 0;

                    _configs[job].TableCount = Interlocked.Increment(ref _configs[job].TableCount);
                    int tableId = _configs[job].TableCount;
                    _configs[job].Tables.Add(tableId, table);
                    res = tableId;
                    _configs[job].ExportTraceListener.WriteLine("PPTableId -> " + tableId);
                    _configs[job].ExportTraceListener.WriteLine("<<< PPTable");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Appends a row to the table and sets its height from bottom - top, converted after the
        /// subtraction. The return value is always 0.
        /// </summary>
        public static long PPAddRow([MarshalAs(UnmanagedType.I4)] int job, [MarshalAs(UnmanagedType.I4)] int tableId, IntPtr props)
        {
            long res = 0;
            try
            {
                if (_configs.ContainsKey(job) && _configs[job].Tables.ContainsKey(tableId))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> Row");

                    RectProperties val = (RectProperties)Marshal.PtrToStructure(props, typeof(RectProperties));
                    var row = _configs[job].Tables[tableId].AddRow();
                    double tableRowHeight = val.bottom - val.top;
                    _configs[job].ExportTraceListener.WriteLine("Row height (PP): " + tableRowHeight);
                    row.RowHeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(tableRowHeight);
                    _configs[job].ExportTraceListener.WriteLine("Row height (PP Units): " + row.RowHeight);
                    _configs[job].ExportTraceListener.WriteLine("<<< Row");
                    return res;
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Adds a cell to the row at index CurrentRow - 1 of the table, which is the row PPAddRow
        /// appended, and makes it the job's LastTableCell. The later PPAddTextToCell,
        /// PPAddDummyToCell and PPAddImageToCell calls fill this cell. The return value is always
        /// 0.
        /// </summary>
        public static long PPAddCell([MarshalAs(UnmanagedType.I4)] int job, [MarshalAs(UnmanagedType.I4)] int tableId, IntPtr props)
        {
            long res = 0;
            try
            {
                if (_configs.ContainsKey(job) && _configs[job].Tables.ContainsKey(tableId))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> Cell");

                    RectProperties val = (RectProperties)Marshal.PtrToStructure(props, typeof(RectProperties));
                    _configs[job].ExportTraceListener.WriteLine("Left: " + val.left);
                    _configs[job].ExportTraceListener.WriteLine("Right: " + val.right);

                    var table = _configs[job].Tables[tableId];
                    _configs[job].LastTableCell = table.Rows[(int)(table.CurrentRow - 1)].AddCell();

                    // Cell width and height stay in the caller's raw units; PPAddImageToCell
                    // compares picture sizes against them in those same units.
                    _configs[job].LastTableCell.Width = val.right - val.left;
                    _configs[job].LastTableCell.Height = val.bottom - val.top;

                    _configs[job].ExportTraceListener.WriteLine("GridSpan: " + val.gridSpan);
                    _configs[job].ExportTraceListener.WriteLine("RowSpan: " + val.rowSpan);

                    //Border:
                    _configs[job].LastTableCell.Border.BorderBottom.Color = new HexColor(ColorTranslator.FromWin32((int)val.borderColorBottom));
                    // Border weights are cast to uint as given, without coordinate conversion.
                    _configs[job].LastTableCell.Border.BorderBottom.Size = (uint)val.borderWeightBottom;
                    _configs[job].LastTableCell.Border.BorderLeft.Color = new HexColor(ColorTranslator.FromWin32((int)val.borderColorLeft));
                    _configs[job].LastTableCell.Border.BorderLeft.Size = (uint)val.borderWeightLeft;
                    _configs[job].LastTableCell.Border.BorderRight.Color = new HexColor(ColorTranslator.FromWin32((int)val.borderColorRight));
                    _configs[job].LastTableCell.Border.BorderRight.Size = (uint)val.borderWeightRight;
                    _configs[job].LastTableCell.Border.BorderTop.Color = new HexColor(ColorTranslator.FromWin32((int)val.borderColorTop));
                    _configs[job].LastTableCell.Border.BorderTop.Size = (uint)val.borderWeightTop;

                    // If any margin is positive, all four margins are converted and truncated to
                    // int. Otherwise all four are zeroed.
                    if (val.marginTop > 0 || val.marginBottom > 0 || val.marginLeft > 0 || val.marginRight > 0)
                    {
                        _configs[job].LastTableCell.LeftMargin = (int)PowerPointExportHelper.ConvertToPowerPointCoordinates(val.marginLeft);
                        _configs[job].LastTableCell.RightMargin = (int)PowerPointExportHelper.ConvertToPowerPointCoordinates(val.marginRight);
                        _configs[job].LastTableCell.TopMargin = (int)PowerPointExportHelper.ConvertToPowerPointCoordinates(val.marginTop);
                        _configs[job].LastTableCell.BottomMargin = (int)PowerPointExportHelper.ConvertToPowerPointCoordinates(val.marginBottom);

                        // Top and bottom margins are subtracted from the current row's height for
                        // every cell that has them. For example, a row height of c(300) with
                        // marginTop 10 and marginBottom 10 becomes c(300) - 2*c(10), where c is
                        // the conversion, and a second such cell in the row reduces it again.
                        if (val.marginTop > 0)
                            table.Rows[(int)(table.CurrentRow - 1)].RowHeight -= PowerPointExportHelper.ConvertToPowerPointCoordinates(val.marginTop);
                        if(val.marginBottom > 0)
                            table.Rows[(int)(table.CurrentRow - 1)].RowHeight -= PowerPointExportHelper.ConvertToPowerPointCoordinates(val.marginBottom);

                        _configs[job].ExportTraceListener.WriteLine("New Row Height: " + table.Rows[(int)(table.CurrentRow - 1)].RowHeight);
                    }    
                    else
                    {
                        _configs[job].LastTableCell.LeftMargin = 0;
                        _configs[job].LastTableCell.RightMargin = 0;
                        _configs[job].LastTableCell.TopMargin = 0;
                        _configs[job].LastTableCell.BottomMargin = 0;
                    }

                    // A background fill is applied only when fillPattern equals 17 and the
                    // background color is nonzero, so a black background is not applied through
                    // this path.
                    if (val.fillPattern == 17 && val.backgroundFillPatternColor != 0)
                    {
                        //BackgroundColor
                        _configs[job].LastTableCell.Fill.FillColor = new HexColor(ColorTranslator.FromWin32((int)val.backgroundFillPatternColor));
                    }

                    // Span values of zero or less leave the cell's spans untouched.
                    if(val.gridSpan > 0)
                    {
                        _configs[job].LastTableCell.GridSpan = val.gridSpan;
                    }
                    if(val.rowSpan > 0)
                    {
                        _configs[job].LastTableCell.RowSpan = val.rowSpan;
                    }
                    
                    _configs[job].ExportTraceListener.WriteLine("Horizontal Merge: " + val.horizontalMerge);
                    if (val.horizontalMerge)
                    {
                        _configs[job].LastTableCell.HorizontalMerge = val.horizontalMerge;
                    }
                    _configs[job].ExportTraceListener.WriteLine("Vertical Merge: " + val.verticalMerge);
                    if (val.verticalMerge)
                    {
                        _configs[job].LastTableCell.VerticalMerge = val.verticalMerge;
                    }

                    //for line algorithm
                    if (_configs[job].Cells.ContainsKey(table.CurrentRow))
                    {
                        // Cells records, per row number, each cell with its converted left and
                        // right edges.
                        _configs[job].Cells[table.CurrentRow].Add(_configs[job].LastTableCell, new KeyValuePair<double, double>(PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left), PowerPointExportHelper.ConvertToPowerPointCoordinates(val.right)));
                    }
                    else
                    {
                        // The first cell of a row creates that row's entry in Cells.
                        var cell = new Dictionary<PowerPointCell, KeyValuePair<double, double>>();
                        cell.Add(_configs[job].LastTableCell, new KeyValuePair<double, double>(PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left), PowerPointExportHelper.ConvertToPowerPointCoordinates(val.right)));
                        _configs[job].Cells.Add(table.CurrentRow, cell);
                    }

                    //for grid algorithm
                    if (!(_configs[job].CellCoordinates.Contains(PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left))))
                    {
                        // CellCoordinates collects each distinct converted x edge across all
                        // cells. For example, cells spanning 0–100 and 100–250 yield the three
                        // values c(0), c(100) and c(250).
                        _configs[job].CellCoordinates.Add(PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left));
                    }
                    if (!(_configs[job].CellCoordinates.Contains(PowerPointExportHelper.ConvertToPowerPointCoordinates(val.right))))
                    {
                        _configs[job].CellCoordinates.Add(PowerPointExportHelper.ConvertToPowerPointCoordinates(val.right));
                    }

                    _configs[job].ExportTraceListener.WriteLine("<<< Cell");
                    return res;
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Copies arraySize doubles from native memory, converts each to presentation coordinates
        /// and hands the list to the table as its grid.
        /// </summary>
        public static void PPSetGrid([MarshalAs(UnmanagedType.I4)] int job, [MarshalAs(UnmanagedType.I4)] int tableID, [MarshalAs(UnmanagedType.I4)] int arraySize, IntPtr props)
        {
            try
            {
                if (_configs.ContainsKey(job) && _configs[job].Tables.ContainsKey(tableID))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> PPSetGrid");

                    double[] pointsOld = new double[arraySize];
                    // props must point to at least arraySize doubles, because Marshal.Copy reads
                    // exactly that many.
                    Marshal.Copy(props, pointsOld, 0, arraySize);
                    List<double> points = pointsOld.ToList();

                    var table = _configs[job].Tables[tableID];
                    int pointCount = points.Count;
                    for (int i = 0; i < pointCount; i++)
                    {
                        _configs[job].ExportTraceListener.WriteLine("Value: " + points[i]);
                        points[i] = PowerPointExportHelper.ConvertToPowerPointCoordinates(points[i]);
                    }

                    table.SetGridList(points);
                    _configs[job].ExportTraceListener.WriteLine("<<< PPSetGrid");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
        }

        /// <summary>
        /// Turns the struct's text into a block of paragraphs and adds the serialized block to
        /// LastTableCell. Only the job id is checked, so the text goes into whichever cell
        /// PPAddCell created last.
        /// </summary>
        public static long PPAddTextToCell([MarshalAs(UnmanagedType.I4)] int job, IntPtr props)
        {
            long res = 0;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> PPAddTextToCell");

                    ParagraphProperties val = (ParagraphProperties)Marshal.PtrToStructure(props, typeof(ParagraphProperties));

                    //Create Block
                    var block = new PowerPointPropertyParagraphs();
                    // Regex.Split on the pattern "\n" splits at each newline, just like a plain
                    // character split.
                    string[] lines = Regex.Split(val.content, @"\n");

                    foreach (var content in lines)
                    {
                        if (string.IsNullOrEmpty(content) && content != "dummy")
                            continue;

                        var paragraph = new PowerPointTextParagraph();
                        // A "dummy" line survives the empty-line filter and becomes an empty
                        // paragraph, so the cell still receives a paragraph.
                        paragraph.Content = content == "dummy" ? "" : content; //Inserted during transformation; to avoid "empty" charts
                        paragraph.PropertyFont.FontBold = val.fontBold;
                        paragraph.PropertyFont.FontColor = new HexColor(ColorTranslator.FromWin32((int)val.fontColor));
                        paragraph.PropertyFont.FontItalic = val.fontItalic;
                        paragraph.PropertyFont.FontName = val.fontName;
                        paragraph.PropertyFont.FontSize = PowerPointExportHelper.ConvertFontSize(val.fontSize);
                        paragraph.PropertyFont.FontStrikeout = val.fontStrikeout;
                        paragraph.PropertyFont.FontUnderline = val.fontUnderline;
                        paragraph.TextAlignment = val.horizontalAlignment;
                        _configs[job].ExportTraceListener.WriteLine("Fontname -> " + val.fontName);
                        _configs[job].ExportTraceListener.WriteLine("Content -> " + content);
                        // Rotation sets the text direction of the whole cell: 90 maps to
                        // Vertical270, 180 to Horizontal and 270 to Vertical. Other values leave
                        // the cell's direction unchanged.
                        switch (val.rotation)
                        {
                            case 90:
                                {
                                    _configs[job].ExportTraceListener.WriteLine("Rotation -> 90");
                                    _configs[job].LastTableCell.Properties.Vertical = DocumentFormat.OpenXml.Drawing.TextVerticalValues.Vertical270;
                                    break;
                                }
                            case 180:
                                {
                                    _configs[job].ExportTraceListener.WriteLine("Rotation -> 180");
                                    _configs[job].LastTableCell.Properties.Vertical = DocumentFormat.OpenXml.Drawing.TextVerticalValues.Horizontal;
                                    break;
                                }
                            case 270:
                                {
                                    _configs[job].ExportTraceListener.WriteLine("Rotation -> 270");
                                    _configs[job].LastTableCell.Properties.Vertical = DocumentFormat.OpenXml.Drawing.TextVerticalValues.Vertical;
                                    break;
                                }
                        }
                        block.AddParagraph(paragraph);
                    }

                    // The block is serialized in table form before it is attached, so every
                    // paragraph of this call lands in the cell as one object.
                    _configs[job].LastTableCell.AddObjectToCell(block.TableSerialize());
                    _configs[job].ExportTraceListener.WriteLine("<<< PPAddTextToCell");
                    return res;
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Adds a single empty paragraph with font size 1 to LastTableCell, giving the cell content
        /// while keeping its text line small.
        /// </summary>
        public static long PPAddDummyToCell([MarshalAs(UnmanagedType.I4)] int job)
        {
            long res = 0;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> AddDummyToCell");

                    //Create Block
                    var block = new PowerPointPropertyParagraphs();
                    var paragraph = new PowerPointTextParagraph();
                    paragraph.PropertyFont.FontSize = 1;
                    paragraph.Content = "";

                    block.AddParagraph(paragraph);

                    _configs[job].LastTableCell.AddObjectToCell(block.TableSerialize());
                    _configs[job].ExportTraceListener.WriteLine("<<< AddDummyToCell");
                    return res;
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Builds an image for LastTableCell. For gauge and gantt pictures it computes an offset as
        /// the percentage of the cell not covered by the picture.
        /// </summary>
        public static long PPAddImageToCell([MarshalAs(UnmanagedType.I4)] int job, IntPtr props)
        {
            long res = 0;
            try
            {
                if (_configs.ContainsKey(job))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> PPAddImageToCell");

                    ImageProperties val = (ImageProperties)Marshal.PtrToStructure(props, typeof(ImageProperties));

                    var image = new PowerPointImage();

                    double pictureHeight = 0;
                    double pictureWidth = 0;

                    double offsetTop = 0;
                    double offsetLeft = 0;

                    if (val.isGauge)
                    {
                        // A gauge uses the struct's edge differences as its size. A gantt uses
                        // bottom and right directly as height and width, and any other image keeps
                        // size 0 and offset 0.
                        pictureHeight = val.bottom - val.top;
                        pictureWidth = val.right - val.left;
                    }
                    else if (val.isGantt)
                    {
                        pictureHeight = val.bottom;
                        pictureWidth = val.right;
                    }

                    if (val.isGauge || val.isGantt)
                    {
                        if (pictureHeight < _configs[job].LastTableCell.Height)
                        {
                            // The offset is 100 minus the picture's share of the cell in percent.
                            // For example, a picture height of 50 in a cell height of 200 gives 50
                            // / 2 = 25, then (25 - 100) * -1 = 75.
                            offsetTop = ((pictureHeight / (_configs[job].LastTableCell.Height / 100)) - 100) * -1;
                        }
                        else
                        {
                            // A picture as large as the cell or larger gets no offset, so the
                            // result never goes negative.
                            offsetTop = 0;
                        }

                        if (pictureWidth < _configs[job].LastTableCell.Width)
                        {
                            offsetLeft = ((pictureWidth / (_configs[job].LastTableCell.Width / 100)) - 100) * -1;
                        }
                        else
                        {
                            offsetLeft = 0;
                        }

                    }

                    _configs[job].ExportTraceListener.WriteLine(">>> IsGantt: " + val.isGantt);
                    _configs[job].ExportTraceListener.WriteLine(">>> IsGauge: " + val.isGauge);
                    _configs[job].ExportTraceListener.WriteLine(">>> Picture Width: " + pictureWidth);
                    _configs[job].ExportTraceListener.WriteLine(">>> Picture Height: " + pictureHeight);
                    _configs[job].ExportTraceListener.WriteLine(">>> Cell Width: " + _configs[job].LastTableCell.Width);
                    _configs[job].ExportTraceListener.WriteLine(">>> Cell Height: " + _configs[job].LastTableCell.Height);
                    _configs[job].ExportTraceListener.WriteLine(">>> Width: " + offsetLeft);
                    _configs[job].ExportTraceListener.WriteLine(">>> Height: " + offsetTop);

                    image.Offset = new PowerPointPropertyOffset(offsetLeft, offsetTop);

                    double imagePPLeft = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.left);
                    double imagePPTop = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.top);
                    double imageWidth = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.right - val.left);
                    double imageHeight = PowerPointExportHelper.ConvertToPowerPointCoordinates(val.bottom - val.top);

                    image.Properties.Position.Set(imagePPLeft, imagePPTop, imageWidth, imageHeight);

                    if (val.borderWeight != 0)
                    {
                        image.Properties.StrokeWeight = val.borderWeight;
                        image.Properties.StrokeColor = new HexColor(ColorTranslator.FromWin32((int)val.borderColor));
                    }
                    image.Properties.FileName = val.fileName;

                    // The image is serialized with the slide part returned by the presentation's
                    // GetSlidePart, and the result is attached to the cell instead of being
                    // inserted as a shape.
                    _configs[job].LastTableCell.AddImageToCell(image.TableSerialize(_configs[job].Presentation.GetSlidePart()));

                    _configs[job].ExportTraceListener.WriteLine("<<< PPAddImageToCell");
                    return res;
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Finishes a table: sorts the collected x edges ascending, inserts the table into the
        /// presentation and clears the per-row cell map so the next table starts empty. It returns
        /// false when the job or table id is unknown.
        /// </summary>
        public static bool PPSaveTable([MarshalAs(UnmanagedType.I4)] int job, [MarshalAs(UnmanagedType.I4)] int table)
        {
            bool res = false;
            try
            {
                if (_configs.ContainsKey(job) && _configs[job].Tables.ContainsKey(table))
                {
                    _configs[job].ExportTraceListener.WriteLine(">>> SaveTable");

                    _configs[job].ExportTraceListener.WriteLine("TableID: " + table);

                    _configs[job].CellCoordinates.Sort();

                    _configs[job].Presentation.InsertTable(_configs[job].Tables[table]);
                    // Only Cells is cleared here. CellCoordinates and the Tables entry are kept.
                    _configs[job].Cells.Clear();

                    res = true;
                    _configs[job].ExportTraceListener.WriteLine("<<< SaveTable");
                }
            }
            catch (Exception ex)
            {
                LogExceptionDetails(ex, job);
                throw;
            }
            return res;
        }
    }
}
