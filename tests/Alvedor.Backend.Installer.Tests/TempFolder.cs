/*
 * Gives each test its own folder under the temp path, named with a GUID in "N" form. Write creates
 * missing subfolders and converts "\n" to "\r\n". Dispose deletes the folder and everything in it.
 */
using System;
using System.IO;

namespace Alvedor.Backend.Installer.Tests;

/// <summary>Ein leerer Ordner je Test, der danach gelöscht wird.</summary>
internal sealed class TempFolder : IDisposable
{
    public TempFolder()
    {
        Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "installer-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path);
    }

    public string Path { get; }

    public string Write(string relativePath, string content)
    {
        string file = System.IO.Path.Combine(Path, relativePath);
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
        File.WriteAllText(file, content.Replace("\n", "\r\n"));
        return file;
    }

    public void Dispose()
    {
        Directory.Delete(Path, true);
    }
}
