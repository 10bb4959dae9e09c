/*
 * Command-line entry point that makes sure the target folder exists, runs the Word writer and then
 * the PowerPoint writer, and prints each output path with its file size.
 */
using System;
using System.IO;

namespace evrilix.ListLabel.Export.Example;

/// <summary>
/// Schreibt example.docx und example.pptx in das angegebene (oder aktuelle) Verzeichnis.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var folder = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
        // CreateDirectory does nothing for an existing folder, so a new path given as argument is
        // created before the writers run.
        Directory.CreateDirectory(folder);
        var docx = Path.Combine(folder, "example.docx");
        var pptx = Path.Combine(folder, "example.pptx");
        ExportHost.WriteWord(docx);
        ExportHost.WritePowerPoint(pptx);
        Console.WriteLine("written: " + docx + " (" + new FileInfo(docx).Length + " bytes)");
        Console.WriteLine("written: " + pptx + " (" + new FileInfo(pptx).Length + " bytes)");
        return 0;
    }
}
