using System;
using System.Runtime.InteropServices;
using System.Text;

namespace evrilix.ListLabel.Export;

/// <summary>
/// Win32-Aufrufe, mit denen die Exporter Assemblies aus dem Verzeichnis von List &amp; Label nachladen.
/// </summary>
internal static class NativeMethods
{
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern IntPtr LoadLibrary(string lpFileName);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern uint GetModuleFileName(IntPtr hModule, StringBuilder lpFilename, int nSize);
}
