/*
 * Converts a System.Drawing font's size to points and derives its vertical metrics in points by
 * scaling the family's design-unit ascent, descent and line spacing. The Rel fields give the em
 * top, baseline and cell bottom as offsets down from the cell top.
 */
namespace evrilix.ListLabel.Export.Helper
{
	using System.Drawing;

	internal class FontInformation
	{
		public float EmHeightPoint;

		public float AscentPoint;

		public float DescentPoint;

		public float CellHeightPoint;

		public float InternalLeadingPoint;

		public float LineSpacingPoint;

		public float ExternalLeadingPoint;

		public float RelTop;
		public float RelBaseline;
		public float RelBottom;

		public FontInformation(Font the_font)
		{
			var em_height = the_font.FontFamily.GetEmHeight(the_font.Style);

			EmHeightPoint = this.ConvertUnits(the_font.Size, the_font.Unit, GraphicsUnit.Point);
			// Points per design unit; a 12 pt font with an em height of 2048 gives about 0.00586.
			var unit_factor = EmHeightPoint / em_height;
			AscentPoint = unit_factor * the_font.FontFamily.GetCellAscent(the_font.Style);
			DescentPoint = unit_factor * the_font.FontFamily.GetCellDescent(the_font.Style);
			CellHeightPoint = AscentPoint + DescentPoint;
			InternalLeadingPoint = CellHeightPoint - EmHeightPoint;
			LineSpacingPoint = unit_factor * the_font.FontFamily.GetLineSpacing(the_font.Style);
			// Space added between lines beyond the cell; it is zero or negative when line spacing
			// does not exceed ascent plus descent.
			ExternalLeadingPoint = LineSpacingPoint - CellHeightPoint;

			RelTop = InternalLeadingPoint;
			RelBaseline = AscentPoint;
			RelBottom = CellHeightPoint;
		}

		/// <summary>
		/// Scales the value to inches in the first switch, then to the target unit in the second.
		/// For example, 10 mm becomes 10 / 25.4 ≈ 0.394 in, then × 72 ≈ 28.35 pt. Inch, Display and
		/// World throw.
		/// </summary>
		private float ConvertUnits(float value, GraphicsUnit from_unit, GraphicsUnit to_unit)
		{
			if (from_unit == to_unit)
				return value;
			switch (from_unit)
			{
				case GraphicsUnit.Document: // 300 dpi
					value /= 300;
					// Each jump to the empty Pixel case only leaves the switch.
					goto case GraphicsUnit.Pixel;
				case GraphicsUnit.Millimeter:
					value /= (float)25.4;
					goto case GraphicsUnit.Pixel;
				case GraphicsUnit.Point:
					value /= 72;
					goto case GraphicsUnit.Pixel;
				case GraphicsUnit.Pixel:
					break;
				default:
					throw new System.Exception("Unknown input unit " + from_unit.ToString() + " in FontInfo.ConvertUnits");
			}
			switch (to_unit)
			{
				case GraphicsUnit.Document:
					value *= 300;
					goto case GraphicsUnit.Pixel;
				case GraphicsUnit.Millimeter:
					value *= (float)25.4;
					goto case GraphicsUnit.Pixel;
				case GraphicsUnit.Point:
					value *= 72;
					goto case GraphicsUnit.Pixel;
				case GraphicsUnit.Pixel:
					break;
				default:
					throw new System.Exception("Unknown output unit " + to_unit.ToString() + " in FontInfo.ConvertUnits");
			}

			return value;
		}
	}
}
