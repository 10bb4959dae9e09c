/*
 * Describes one rectangle on a page, with edges, borders, fill colours, margins and merge spans,
 * laid out for interop marshalling.
 */
using System.Runtime.InteropServices;

namespace evrilix.ListLabel.Export
{
	/// <summary>
	/// Pack = 1 leaves no padding between fields, so the declared field order and sizes fix the
	/// byte layout exactly; reordering or retyping a field shifts every later offset.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct RectProperties
	{
		public float left;
		public float top;
		public float right;
		public float bottom;
		public uint pageNo;

		public int borderTypeLeft;
		public int borderTypeTop;
		public int borderTypeRight;
		public int borderTypeBottom;

		public float borderWeightLeft;
		public float borderWeightTop;
		public float borderWeightRight;
		public float borderWeightBottom;

		public int fillPattern;

		public uint borderColorLeft;
		public uint borderColorTop;
		public uint borderColorRight;
		public uint borderColorBottom;

		public uint foregroundFillPatternColor;
		public uint backgroundFillPatternColor;

		public float marginLeft;
		public float marginBottom;
		public float marginRight;
		public float marginTop;

		public int rowSpan;
		/// <summary>
		/// Each bool is marshalled as a single byte rather than the default four.
		/// </summary>
		[MarshalAs(UnmanagedType.I1)]
		public bool verticalMerge;
		public int gridSpan;
		[MarshalAs(UnmanagedType.I1)]
		public bool horizontalMerge;
		public int type;
	}
}
