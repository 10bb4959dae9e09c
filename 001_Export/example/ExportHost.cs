/*
 * Calls the Word and PowerPoint export entry points in the same sequence in each writer. Each
 * writer opens a job, creates the output file and adds a page or slide. It then adds one text
 * area, one line, one filled rectangle and a two-by-two table, and finally saves and closes the
 * job. Text areas and tables are filled through add calls and then committed with their own save
 * call. Every structure is handed over as a pointer to unmanaged memory made by Pin, and every
 * paragraph comes from Paragraph.
 */
using System;
using System.Runtime.InteropServices;
using evrilix.ListLabel.Export.PowerPoint;
using evrilix.ListLabel.Export.Word;

namespace evrilix.ListLabel.Export.Example;

/// <summary>
/// Der Teil des Hosts (List &amp; Label): ruft die Einstiegspunkte des Plug-ins mit den gepackten Strukturen auf.
/// Freie Objekte in mm, Seiten- und Tabellenmaße in 1/1000 mm (für PowerPoint alles in 1/1000 mm).
/// </summary>
public static class ExportHost
{
    public const string Text = "Hallo aus ALVEDOR";
    public static readonly string[,] Cells = { { "Artikel", "Menge" }, { "Schraube M6", "120" } };

    public static void WriteWord(string path)
    {
        // JobOpen reports the job number through a pointer, so a 4-byte buffer is allocated, read
        // after the call and freed. JobOpenPP in the PowerPoint writer returns the number directly
        // instead.
        var jobNumber = Marshal.AllocHGlobal(sizeof(int));
        WordExport.JobOpen(false, jobNumber);
        var job = Marshal.ReadInt32(jobNumber);
        Marshal.FreeHGlobal(jobNumber);

        WordExport.SetScalingFactors(job, 100, 100);
        WordExport.CreateDocument(job, path);
        // Page measures are in thousandths of a millimetre, so 297000 and 210000 stand for 297 mm
        // and 210 mm.
        WordExport.AddPageProperties(job, 1, 297000, 210000, 10000, 10000, 10000, 10000, 1);

        // Free objects are in millimetres here, so this box spans 20 to 120 and 20 to 30. The int
        // handle it returns is needed by the paragraph and save calls that follow.
        var textArea = (int)WordExport.AddTextArea(job, Pin(new RectProperties { left = 20, top = 20, right = 120, bottom = 30, pageNo = 1 }));
        WordExport.AddParagraphToTextArea(job, textArea, Pin(Paragraph(Text)));
        WordExport.SaveTextArea(job, textArea);
        // With top equal to bottom, this is a horizontal line at 35 mm from 20 to 190 mm. The
        // PowerPoint writer gives the same line lineWeight 300 against 0.3 here.
        WordExport.AddLine(job, Pin(new LineProperties { left = 20, top = 35, right = 190, bottom = 35, pageNo = 1, lineWeight = 0.3f }));
        // The border weight of 0.5 here corresponds to 500 in the PowerPoint writer, the same
        // thousandfold step as the coordinates.
        WordExport.AddRect(job, Pin(new RectProperties { left = 20, top = 40, right = 80, bottom = 60, pageNo = 1, fillPattern = 1, backgroundFillPatternColor = 0x99CCFF, borderWeightLeft = 0.5f }));

        // The table box spans 20 to 120 mm across and 70 to 82 mm down, which is exactly the
        // height of the two 6 mm rows added below.
        var table = (int)WordExport.AddTable(job, 0, 1, "Tabelle", Pin(new RectProperties { left = 20000, top = 70000, right = 120000, bottom = 82000, pageNo = 1 }), Marshal.AllocHGlobal(sizeof(int)));
        // Three boundaries (20000, 70000, 120000) make two 50 mm grid columns, matching the cell
        // positions computed in the loop.
        WordExport.SetGrid(job, table, 3, Pin(new double[] { 20000, 70000, 120000 }));
        for (var row = 0; row < Cells.GetLength(0); row++)
        {
            // Row r spans 70000 + r*6000 to 76000 + r*6000. Row 0 covers 70 to 76 mm and row 1
            // covers 76 to 82 mm, so together they fill the table box.
            WordExport.AddRow(job, table, false, Pin(new RectProperties { top = 70000 + row * 6000, bottom = 76000 + row * 6000 }));
            for (var col = 0; col < Cells.GetLength(1); col++)
            {
                // Cell c spans 20000 + c*50000 to 70000 + c*50000, so column 1 gets 70000 to
                // 120000, the second grid column. A gridSpan of 1 occupies one column.
                WordExport.AddCell(job, table, Pin(new RectProperties { left = 20000 + col * 50000, right = 70000 + col * 50000, top = 70000 + row * 6000, bottom = 76000 + row * 6000, gridSpan = 1 }));
                // This call passes no table or cell handle, so each text call here directly
                // follows the AddCell it belongs to.
                WordExport.AddTextToCell(job, Pin(Paragraph(Cells[row, col])));
            }
        }
        WordExport.SaveTable(job, table);

        WordExport.SavePage(job, 2);
        WordExport.SaveDocument(job);
        WordExport.JobClose(job);
    }

    public static void WritePowerPoint(string path)
    {
        // Unlike Word, JobOpenPP returns the job number itself, so no out buffer is needed.
        var job = (int)PowerPointExport.JobOpenPP(false);
        PowerPointExport.CreatePresentation(job, path);
        PowerPointExport.AddNewSlide(job, 297000, 210000, 0);

        // PowerPoint takes everything in thousandths of a millimetre, so this 20000 is the same 20
        // mm that the Word writer passes as 20.
        var textArea = (int)PowerPointExport.PPAddTextArea(job, Pin(new RectProperties { left = 20000, top = 20000, right = 120000, bottom = 30000 }));
        PowerPointExport.PPAddParagraphToTextArea(job, textArea, Pin(Paragraph(Text)));
        PowerPointExport.PPSaveTextArea(job, textArea);
        PowerPointExport.PPAddLine(job, Pin(new LineProperties { left = 20000, top = 35000, right = 190000, bottom = 35000, lineWeight = 300 }));
        PowerPointExport.PPAddRect(job, Pin(new RectProperties { left = 20000, top = 40000, right = 80000, bottom = 60000, fillPattern = 1, backgroundFillPatternColor = 0x99CCFF, borderWeightLeft = 500 }));

        // PPAddTable takes only the box, without the extra arguments and output buffer that
        // AddTable gets.
        var table = (int)PowerPointExport.PPAddTable(job, Pin(new RectProperties { left = 20000, top = 70000, right = 120000, bottom = 82000 }));
        PowerPointExport.PPSetGrid(job, table, 3, Pin(new double[] { 20000, 70000, 120000 }));
        for (var row = 0; row < Cells.GetLength(0); row++)
        {
            PowerPointExport.PPAddRow(job, table, Pin(new RectProperties { top = 70000 + row * 6000, bottom = 76000 + row * 6000 }));
            for (var col = 0; col < Cells.GetLength(1); col++)
            {
                PowerPointExport.PPAddCell(job, table, Pin(new RectProperties { left = 20000 + col * 50000, right = 70000 + col * 50000, top = 70000 + row * 6000, bottom = 76000 + row * 6000 }));
                PowerPointExport.PPAddTextToCell(job, Pin(Paragraph(Cells[row, col])));
            }
        }
        PowerPointExport.PPSaveTable(job, table);

        PowerPointExport.SavePresentation(job);
        PowerPointExport.JobClosePP(job);
    }

    /// <summary>Absatz in Arial 12 pt, linksbündig, ohne vertikale Ausrichtung.</summary>
    public static ParagraphProperties Paragraph(string content) => new ParagraphProperties
    {
        content = content, fontName = "Arial", fontSize = 12, horizontalAlignment = 1, verticalAlignment = -1,
        pageNo = 1, lineSpacingInPtFromFontSize = 14
    };

    /// <summary>Legt eine Struktur in nicht verwalteten Speicher, wie der Host sie übergibt (der Speicher bleibt dem Prozess).</summary>
    public static IntPtr Pin<T>(T value) where T : struct
    {
        // Marshal.SizeOf gives the unmanaged size from the marshalling layout, which can differ
        // from the managed size. fDeleteOld is false because the fresh block holds no earlier
        // structure to release.
        var pointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
        Marshal.StructureToPtr(value, pointer, false);
        return pointer;
    }

    public static IntPtr Pin(double[] values)
    {
        // Doubles take 8 bytes each, so the three grid values need 24 bytes, written back to back
        // by Marshal.Copy.
        var pointer = Marshal.AllocHGlobal(sizeof(double) * values.Length);
        Marshal.Copy(values, 0, pointer, values.Length);
        return pointer;
    }
}
