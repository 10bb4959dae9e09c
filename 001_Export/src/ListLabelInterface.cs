/*
 * Declares the types shared with native code for the export. These are a COM progress interface
 * whose methods return HRESULTs directly, and byte-packed structs that carry the geometry, text,
 * styling and image data of lines, ovals, paragraphs and images. An interface for objects that
 * serialize themselves into an Open XML element sits beside them. The struct layouts must match
 * the native definitions field for field, so field order and field types are part of the contract.
 */
using System;
using System.Runtime.InteropServices;
using DocumentFormat.OpenXml;

namespace evrilix.ListLabel.Export
{

    /// <summary>
    /// Bound by GUID and derived from IUnknown only, so the method order below defines the vtable
    /// and must not be changed.
    /// </summary>
    [Guid("85519fd7-aeef-4645-a635-67d296a957f8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ILlProgressManager
    {
        /// <summary>
        /// PreserveSig hands back the HRESULT as the int instead of throwing. The new section's
        /// identifier comes back through Id, which callers then pass to SetProgress.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Error)]
        [PreserveSig()]
        int AddProgressSection(int estimatedPercentage, ref int Id);

        [return: MarshalAs(UnmanagedType.Error)]
        [PreserveSig()]
        int SetProgress(int Id, int estimatedPercentage, string text);
    }

    /// <summary>
    /// Lets an object write itself into a caller-supplied Open XML element, tagged with the page it
    /// belongs to.
    /// </summary>
    public interface IOpenXmlObject
    {
        uint PageNumber { get; set; }
        void Serialize(OpenXmlElement element);
    }

    /// <summary>
    /// Pack = 1 removes padding, so each field sits right after the previous one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LineProperties
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
        public uint pageNo;
        public int lineType;
        public float lineWeight;
        public uint lineColor;
        public int type;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct OvalProperties
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
        public uint pageNo;
        public int lineType;
        public float lineWeight;
        public uint lineColor;
        public int fillPattern;
        public uint foregroundFillPatternColor;
        public uint backgroundFillPatternColor;
        public int type;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LineProperty
    {
        /// <summary>
        /// Marshaled as a pointer to a null-terminated UTF-16 string, not as inline characters.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Content;

        public float IntercharSpacingPt;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ParagraphProperties
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
        public uint pageNo;
        public int verticalAlignment;
        public int horizontalAlignment;
        public int rotation;
        public float fontSize;
        public int fontCharset;
        public int fillPattern;
        public int numFormat;
        public uint fontColor;
        public uint foregroundFillPatternColor;
        public uint backgroundFillPatternColor;
        /// <summary>
        /// I1 marshals each flag as one byte. The default for bool is four bytes, which would shift
        /// every later field.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool fontBold;
        [MarshalAs(UnmanagedType.I1)]
        public bool fontItalic;
        [MarshalAs(UnmanagedType.I1)]
        public bool fontUnderline;
        [MarshalAs(UnmanagedType.I1)]
        public bool fontStrikeout;
        [MarshalAs(UnmanagedType.I1)]
        public bool wrapText;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string numericFormat;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string content;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string fontName;
        public uint colNo;
        public uint rowNo;
        public int type;
        public float lineSpacingInPt;
        [MarshalAs(UnmanagedType.I1)]
        public bool autoModeForLineSpacing;
        public float lineSpacingInPtFromFontSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ImageProperties
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
        public float scalingFactor;
        public uint pageNo;
        public uint colNo;
        public uint rowNo;
        public int borderType;
        public float borderWeight;
        public uint borderColor;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string fileName;
        public int type;
        [MarshalAs(UnmanagedType.I1)]
        public bool isGantt;
        [MarshalAs(UnmanagedType.I1)]
        public bool isGauge;
    }
}
