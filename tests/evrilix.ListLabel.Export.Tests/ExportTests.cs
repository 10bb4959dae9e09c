/*
 * Tests the Word and PowerPoint export plug-in through its static entry points, called as a host
 * would call them: open a job, create the file, then add pages or slides, shapes, text, images and
 * tables by job number and pointers to pinned structs, save and close. The resulting files are
 * opened with the Open XML SDK and checked for validity against Office 2010 and for the expected
 * elements. ExportHost supplies the pinning, sample paragraphs and complete sample exports. A
 * large part covers how the entry points answer for a job number that is not open, or for unknown
 * text areas, tables and files within an open job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using evrilix.ListLabel.Export.Example;
using evrilix.ListLabel.Export.PowerPoint;
using evrilix.ListLabel.Export.Word;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;
using W = DocumentFormat.OpenXml.Wordprocessing;

// Das Plug-in hält seinen Zustand in statischen Feldern (wie im Host): Tests nacheinander.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace evrilix.ListLabel.Export.Tests;

public class ExportTests
{
    /// <summary>
    /// Passed wherever a job must be unknown; the tests assume that no job opened here ever gets
    /// this number.
    /// </summary>
    private const int UnknownJob = 4711;
    /// <summary>
    /// Pinned once per test run and shared by all tests. Each pointer stands for a struct the host
    /// would hand over, mostly a 10 by 10 shape on page 1.
    /// </summary>
    private static readonly IntPtr Rect = ExportHost.Pin(new RectProperties { right = 10, bottom = 10, pageNo = 1 });
    private static readonly IntPtr Paragraph = ExportHost.Pin(ExportHost.Paragraph("x"));
    private static readonly IntPtr Line = ExportHost.Pin(new LineProperties { right = 10, pageNo = 1 });
    private static readonly IntPtr Oval = ExportHost.Pin(new OvalProperties { right = 10, bottom = 10, pageNo = 1 });
    private static readonly IntPtr Image = ExportHost.Pin(new ImageProperties { right = 10, bottom = 10, pageNo = 1, fileName = "fehlt.png" });
    private static readonly IntPtr Grid = ExportHost.Pin(new double[] { 0, 1000 });

    /// <summary>
    /// Builds a new random file name in the temp folder for each call, so tests never reuse an
    /// output file.
    /// </summary>
    private static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);

    /// <summary>
    /// Each test expects an empty error list from validation against the Office 2010 schema.
    /// </summary>
    private static IEnumerable<ValidationErrorInfo> Validate(OpenXmlPackage package) => new OpenXmlValidator(FileFormatVersions.Office2010).Validate(package);

    /// <summary>
    /// ExportHost.WriteWord writes one sample page. The checks expect its text, four drawing
    /// shapes, a two-row table with a header row and a data row, portrait orientation and no
    /// trailing page break.
    /// </summary>
    [Fact]
    public void Word_export_of_a_page_writes_text_shapes_and_table_into_a_valid_docx()
    {
        var path = TempFile(".docx");
        ExportHost.WriteWord(path);

        using var document = WordprocessingDocument.Open(path, false);
        Assert.Empty(Validate(document));
        var body = document.MainDocumentPart.Document.Body;
        Assert.Contains(body.Descendants<W.Text>(), t => t.Text == ExportHost.Text);
        Assert.Equal(4, body.Descendants<WordprocessingShape>().Count()); // Textfeld, Linie, Rechteck, Tabellenrahmen
        var table = Assert.Single(body.Descendants<W.Table>());
        var cells = table.Elements<W.TableRow>().Select(r => r.Elements<W.TableCell>().Select(c => c.InnerText).ToArray()).ToArray();
        Assert.Equal(new[] { new[] { "Artikel", "Menge" }, new[] { "Schraube M6", "120" } }, cells);
        Assert.Equal(W.PageOrientationValues.Portrait, body.GetFirstChild<W.SectionProperties>().GetFirstChild<W.PageSize>().Orient.Value);
        Assert.DoesNotContain(body.Descendants<W.Break>(), b => b.Type?.Value == W.BreakValues.Page); // kein Umbruch hinter der letzten Seite
    }

    /// <summary>
    /// Unlike Word, the text box and rectangle become P.Shape elements and the line becomes a
    /// ConnectionShape. The table sits inside a graphic frame, hence Descendants.
    /// </summary>
    [Fact]
    public void PowerPoint_export_of_a_slide_writes_its_shapes_and_table_into_a_valid_pptx()
    {
        var path = TempFile(".pptx");
        ExportHost.WritePowerPoint(path);

        using var document = PresentationDocument.Open(path, false);
        Assert.Empty(Validate(document));
        var slidePart = Assert.Single(document.PresentationPart.SlideParts);
        var shapeTree = slidePart.Slide.CommonSlideData.ShapeTree;
        Assert.Equal(2, shapeTree.Elements<P.Shape>().Count()); // Textfeld und Rechteck
        Assert.Contains(shapeTree.Elements<P.Shape>(), s => s.InnerText == ExportHost.Text);
        Assert.Single(shapeTree.Elements<P.ConnectionShape>());
        var table = Assert.Single(shapeTree.Descendants<A.Table>());
        var cells = table.Elements<A.TableRow>().Select(r => r.Elements<A.TableCell>().Select(c => c.InnerText).ToArray()).ToArray();
        Assert.Equal(new[] { new[] { "Artikel", "Menge" }, new[] { "Schraube M6", "120" } }, cells);
        // 297000 × 36 = 10692000 EMU, which at 36000 EMU per millimetre is 297 mm.
        Assert.Equal(297000 * 36, document.PresentationPart.Presentation.SlideSize.Cx.Value);
    }

    /// <summary>
    /// The image path goes straight through WordExport without ExportHost: open the job, create the
    /// document, add the image, save the page and document, close the job.
    /// </summary>
    [Fact]
    public void Word_image_is_stored_as_image_part_and_drawn_by_a_shape_that_references_it()
    {
        var png = TempFile(".png");
        File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
        var path = TempFile(".docx");
        // JobOpen writes the new job number into this unmanaged int, which is read back with
        // ReadInt32.
        var jobNumber = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
        WordExport.JobOpen(false, jobNumber);
        var job = System.Runtime.InteropServices.Marshal.ReadInt32(jobNumber);
        WordExport.CreateDocument(job, path);
        Assert.True(WordExport.AddImage(job, ExportHost.Pin(new ImageProperties { left = 20, top = 20, right = 40, bottom = 40, pageNo = 1, fileName = png })));
        WordExport.SavePage(job, 2);
        WordExport.SaveDocument(job);
        WordExport.JobClose(job);

        using var document = WordprocessingDocument.Open(path, false);
        Assert.Empty(Validate(document));
        var main = document.MainDocumentPart;
        var blip = Assert.Single(main.Document.Descendants<A.Blip>());
        // The image part must have the source PNG's length, and the single Blip reaches it through
        // its relationship id.
        Assert.Equal(File.ReadAllBytes(png).Length, main.GetPartById(blip.Embed).GetStream().Length);
        // The expected width is the rectangle's 40 − 20 = 20 units times 36000 EMU.
        Assert.Equal(720000L, main.Document.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent>().Single().Cx.Value); // 20 mm
    }

    /// <summary>
    /// Two Word jobs are open at once to show that page state is kept per job. A two-line rotated
    /// paragraph in a table cell must not produce one text direction per line.
    /// </summary>
    [Fact]
    public void Word_jobs_keep_their_own_page_numbers_and_a_rotated_cell_gets_one_text_direction()
    {
        // One buffer serves both JobOpen calls, so each job number is read right after its call,
        // before the next call overwrites it.
        var jobNumber = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
        WordExport.JobOpen(false, jobNumber);
        var job = System.Runtime.InteropServices.Marshal.ReadInt32(jobNumber);
        WordExport.JobOpen(false, jobNumber);
        var other = System.Runtime.InteropServices.Marshal.ReadInt32(jobNumber);
        var path = TempFile(".docx");
        WordExport.CreateDocument(job, path);
        WordExport.CreateDocument(other, TempFile(".docx"));
        WordExport.AddPageProperties(job, 1, 297000, 210000, 10000, 10000, 10000, 10000, 1);
        WordExport.AddRect(job, Rect);
        WordExport.SavePage(other, 3); // der andere Job ist schon auf Seite 3
        // This page-2 shape and the page-2 table give job exactly one page break, asserted at the
        // end; the other job being on page 3 must not add more.
        WordExport.AddRect(job, ExportHost.Pin(new RectProperties { right = 10, bottom = 10, pageNo = 2 }));

        // Tables are built in a fixed order, used the same way in the PowerPoint test: AddTable
        // returns the table handle, then SetGrid, AddRow, AddCell, text for the cell and
        // SaveTable. The grid positions 20000 and 70000 bound the single cell.
        var table = (int)WordExport.AddTable(job, 0, 1, "Tabelle", ExportHost.Pin(new RectProperties { left = 20000, top = 70000, right = 70000, bottom = 76000, pageNo = 2 }), System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int)));
        WordExport.SetGrid(job, table, 2, ExportHost.Pin(new double[] { 20000, 70000 }));
        WordExport.AddRow(job, table, false, ExportHost.Pin(new RectProperties { top = 70000, bottom = 76000 }));
        WordExport.AddCell(job, table, ExportHost.Pin(new RectProperties { left = 20000, right = 70000, top = 70000, bottom = 76000, gridSpan = 1 }));
        // The \n splits the paragraph into two lines, and rotation 90 is what should give the cell
        // its text direction.
        var rotated = ExportHost.Paragraph("oben\nunten");
        rotated.rotation = 90;
        WordExport.AddTextToCell(job, ExportHost.Pin(rotated));
        WordExport.SaveTable(job, table);
        WordExport.SavePage(job, 3);
        WordExport.SaveDocument(job);
        WordExport.JobClose(job);
        WordExport.JobClose(other);

        using var document = WordprocessingDocument.Open(path, false);
        var body = document.MainDocumentPart.Document.Body;
        Assert.Single(body.Descendants<W.Break>(), b => b.Type?.Value == W.BreakValues.Page);
        // The table must have exactly one cell, and that cell's properties must hold exactly one
        // TextDirection despite the two lines.
        Assert.Single(Assert.Single(body.Descendants<W.TableCell>()).TableCellProperties.Elements<W.TextDirection>());
    }

    /// <summary>
    /// A PowerPoint job comes straight from JobOpenPP's return value. Two rectangles from the same
    /// pinned struct must still get different drawing ids, and a cell without borders must leave no
    /// bottom border properties on the slide.
    /// </summary>
    [Fact]
    public void PowerPoint_save_reports_success_with_unique_drawing_ids_and_no_border_on_borderless_cells()
    {
        var png = TempFile(".png");
        File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
        var path = TempFile(".pptx");
        var job = (int)PowerPointExport.JobOpenPP(false);
        PowerPointExport.CreatePresentation(job, path);
        PowerPointExport.AddNewSlide(job, 297000, 210000, 0);
        PowerPointExport.PPAddRect(job, Rect);
        PowerPointExport.PPAddRect(job, Rect);
        PowerPointExport.PPAddLine(job, Line);
        using (File.OpenRead(png)) // vom Host noch zum Lesen geöffnet
        {
            // The image must be added while another handle holds the PNG open for reading.
            Assert.True(PowerPointExport.PPAddImage(job, ExportHost.Pin(new ImageProperties { right = 10000, bottom = 10000, fileName = png })));
        }
        var table = (int)PowerPointExport.PPAddTable(job, ExportHost.Pin(new RectProperties { left = 20000, top = 70000, right = 70000, bottom = 76000 }));
        PowerPointExport.PPSetGrid(job, table, 2, ExportHost.Pin(new double[] { 20000, 70000 }));
        PowerPointExport.PPAddRow(job, table, ExportHost.Pin(new RectProperties { top = 70000, bottom = 76000 }));
        PowerPointExport.PPAddCell(job, table, ExportHost.Pin(new RectProperties { left = 20000, right = 70000, top = 70000, bottom = 76000 }));
        PowerPointExport.PPAddTextToCell(job, Paragraph);
        PowerPointExport.PPSaveTable(job, table);
        Assert.True(PowerPointExport.SavePresentation(job));
        PowerPointExport.JobClosePP(job);

        using var document = PresentationDocument.Open(path, false);
        Assert.Empty(Validate(document));
        var shapeTree = Assert.Single(document.PresentationPart.SlideParts).Slide.CommonSlideData.ShapeTree;
        var ids = shapeTree.Descendants<P.NonVisualDrawingProperties>().Select(p => p.Id.Value).ToList();
        Assert.Equal(6, ids.Count); // Gruppe, zwei Rechtecke, Linie, Bild, Tabelle
        Assert.Equal(ids.Count, ids.Distinct().Count());
        Assert.Empty(shapeTree.Descendants<A.BottomBorderLineProperties>());
    }

    /// <summary>
    /// Each row is a call with an unknown job and its expected answer: false for bool entry points,
    /// 0L for long ones, and null for void ones wrapped in a lambda. JobClose is the exception and
    /// answers true.
    /// </summary>
    public static IEnumerable<object[]> WordCallsWithUnknownJob() => new[]
    {
        Call("JobClose", () => WordExport.JobClose(UnknownJob), true),
        Call("SetScalingFactors", () => WordExport.SetScalingFactors(UnknownJob, 100, 100), false),
        Call("AddPageProperties", () => WordExport.AddPageProperties(UnknownJob, 1, 1, 1, 0, 0, 0, 0, 1), false),
        Call("CreateDocument", () => WordExport.CreateDocument(UnknownJob, TempFile(".docx")), false),
        Call("SaveDocument", () => WordExport.SaveDocument(UnknownJob), false),
        Call("SavePage", () => WordExport.SavePage(UnknownJob, 2), false),
        Call("SetOption", () => WordExport.SetOption(UnknownJob, "a", "b"), false),
        Call("AddRect", () => WordExport.AddRect(UnknownJob, Rect), false),
        Call("AddLine", () => WordExport.AddLine(UnknownJob, Line), false),
        Call("AddOval", () => WordExport.AddOval(UnknownJob, Oval), false),
        Call("AddTextArea", () => WordExport.AddTextArea(UnknownJob, Rect), 0L),
        Call("AddParagraphToTextArea", () => WordExport.AddParagraphToTextArea(UnknownJob, 1, Paragraph), false),
        Call("SaveTextArea", () => WordExport.SaveTextArea(UnknownJob, 1), false),
        Call("AddImage", () => WordExport.AddImage(UnknownJob, Image), false),
        Call("AddTable", () => WordExport.AddTable(UnknownJob, 0, 1, "t", Rect, IntPtr.Zero), 0L),
        Call("AddRow", () => WordExport.AddRow(UnknownJob, 1, true, Rect), 0L),
        Call("AddCell", () => WordExport.AddCell(UnknownJob, 1, Rect), 0L),
        Call("SetGrid", () => { WordExport.SetGrid(UnknownJob, 1, 2, Grid); return null; }, null),
        Call("AddLineProperty", () => WordExport.AddLineProperty(UnknownJob, "x", 1), 0L),
        Call("WriteLineProperties", () => WordExport.WriteLineProperties(UnknownJob, Paragraph), 0L),
        Call("AddTextToCell", () => WordExport.AddTextToCell(UnknownJob, Paragraph), 0L),
        Call("AddDummyToCell", () => WordExport.AddDummyToCell(UnknownJob), 0L),
        Call("AddImageToCell", () => WordExport.AddImageToCell(UnknownJob, Image), 0L),
        Call("SaveTable", () => WordExport.SaveTable(UnknownJob, 1), false),
        Call("AddRtfText", () => WordExport.AddRtfText(UnknownJob, "fehlt.rtf", Rect), 0L),
        Call("AddRtfText (Zelle)", () => WordExport.AddRtfText(UnknownJob, "fehlt.rtf"), 0L),
    };

    /// <summary>
    /// JobClosePP is void, so its row returns null. CreatePresentation with a temp-file path
    /// answers false here, while the empty path in the throwing test raises KeyNotFoundException.
    /// </summary>
    public static IEnumerable<object[]> PowerPointCallsWithUnknownJob() => new[]
    {
        Call("JobClosePP", () => { PowerPointExport.JobClosePP(UnknownJob); return null; }, null),
        Call("CreatePresentation", () => PowerPointExport.CreatePresentation(UnknownJob, TempFile(".pptx")), false),
        Call("SavePresentation", () => PowerPointExport.SavePresentation(UnknownJob), false),
        Call("AddNewSlide", () => PowerPointExport.AddNewSlide(UnknownJob, 1, 1, 0), false),
        Call("PPAddRect", () => PowerPointExport.PPAddRect(UnknownJob, Rect), false),
        Call("PPAddOval", () => PowerPointExport.PPAddOval(UnknownJob, Oval), false),
        Call("PPAddLine", () => PowerPointExport.PPAddLine(UnknownJob, Line), false),
        Call("PPAddTextArea", () => PowerPointExport.PPAddTextArea(UnknownJob, Rect), 0L),
        Call("PPAddParagraphToTextArea", () => PowerPointExport.PPAddParagraphToTextArea(UnknownJob, 1, Paragraph), false),
        Call("PPSaveTextArea", () => PowerPointExport.PPSaveTextArea(UnknownJob, 1), false),
        Call("PPAddImage", () => PowerPointExport.PPAddImage(UnknownJob, Image), false),
        Call("PPAddTable", () => PowerPointExport.PPAddTable(UnknownJob, Rect), 0L),
        Call("PPAddRow", () => PowerPointExport.PPAddRow(UnknownJob, 1, Rect), 0L),
        Call("PPAddCell", () => PowerPointExport.PPAddCell(UnknownJob, 1, Rect), 0L),
        Call("PPSetGrid", () => { PowerPointExport.PPSetGrid(UnknownJob, 1, 2, Grid); return null; }, null),
        Call("PPAddTextToCell", () => PowerPointExport.PPAddTextToCell(UnknownJob, Paragraph), 0L),
        Call("PPAddDummyToCell", () => PowerPointExport.PPAddDummyToCell(UnknownJob), 0L),
        Call("PPAddImageToCell", () => PowerPointExport.PPAddImageToCell(UnknownJob, Image), 0L),
        Call("PPSaveTable", () => PowerPointExport.PPSaveTable(UnknownJob, 1), false),
    };

    /// <summary>
    /// Bundles one MemberData row; the entry point name doubles as the assertion message.
    /// </summary>
    private static object[] Call(string entryPoint, Func<object> call, object expected) => new object[] { entryPoint, call, expected };

    [Theory]
    [MemberData(nameof(WordCallsWithUnknownJob))]
    [MemberData(nameof(PowerPointCallsWithUnknownJob))]
    public void Entry_points_do_nothing_for_an_unknown_job(string entryPoint, Func<object> call, object expected)
    {
        // Equals compares the boxed values including their type, so a long return needs 0L: an int
        // 0 would not match.
        Assert.True(Equals(expected, call()), entryPoint);
    }

    /// <summary>
    /// These entry points look the job up before anything else, so an unknown number raises
    /// KeyNotFoundException instead of returning a failure value.
    /// </summary>
    [Fact]
    public void Entry_points_that_look_the_job_up_first_throw_for_an_unknown_job()
    {
        Assert.Throws<KeyNotFoundException>(() => WordExport.SetProgressManager(UnknownJob, null));
        Assert.Throws<KeyNotFoundException>(() => PowerPointExport.PPSetProgressManager(UnknownJob, null));
        Assert.Throws<KeyNotFoundException>(() => PowerPointExport.CreatePresentation(UnknownJob, ""));
    }

    /// <summary>
    /// Inside an open job, id 99 stands for a text area or table that was never created. AddRtfText
    /// answers -1 for a missing file, where an unknown job gets 0L.
    /// </summary>
    [Fact]
    public void Word_job_refuses_unknown_ids_missing_files_and_unwritable_paths()
    {
        var jobNumber = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
        Assert.True(WordExport.JobOpen(false, jobNumber));
        var job = System.Runtime.InteropServices.Marshal.ReadInt32(jobNumber);
        try
        {
            // The target folder is a fresh random name under the temp folder, so the path cannot
            // be written.
            Assert.False(WordExport.CreateDocument(job, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "fehlt", "x.docx")));
            Assert.False(WordExport.SetOption(job, "", "wert"));
            Assert.False(WordExport.AddParagraphToTextArea(job, 99, Paragraph));
            Assert.False(WordExport.SaveTextArea(job, 99));
            Assert.Equal(0L, WordExport.AddRow(job, 99, true, Rect));
            Assert.False(WordExport.SaveTable(job, 99));
            Assert.Equal(-1L, WordExport.AddRtfText(job, "fehlt.rtf", Rect));
            Assert.Equal(-1L, WordExport.AddRtfText(job, "fehlt.rtf"));
        }
        finally
        {
            // Closed in finally because the job table is static and shared by the serially run
            // tests, and a failed assertion must not leave this job open.
            Assert.True(WordExport.JobClose(job));
        }
    }

    /// <summary>
    /// JobOpenPP returns the job number directly, and it is expected to be positive. After
    /// JobClosePP the same number counts as unknown, so AddNewSlide answers false.
    /// </summary>
    [Fact]
    public void PowerPoint_job_refuses_unknown_text_areas_and_tables()
    {
        var job = (int)PowerPointExport.JobOpenPP(false);
        Assert.True(job > 0);
        Assert.False(PowerPointExport.PPAddParagraphToTextArea(job, 99, Paragraph));
        Assert.False(PowerPointExport.PPSaveTextArea(job, 99));
        Assert.Equal(0L, PowerPointExport.PPAddRow(job, 99, Rect));
        Assert.Equal(0L, PowerPointExport.PPAddCell(job, 99, Rect));
        Assert.False(PowerPointExport.PPSaveTable(job, 99));
        PowerPointExport.JobClosePP(job);
        Assert.False(PowerPointExport.AddNewSlide(job, 1, 1, 0)); // nach dem Schließen unbekannt
    }
}
