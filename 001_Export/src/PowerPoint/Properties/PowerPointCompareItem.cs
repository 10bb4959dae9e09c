/*
 * Holds three integers: a row number plus left and right values.
 */
namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
	public struct PowerPointCompareItem
	{
		public int nRow;
		public int nLeft;
		public int nRight;
	}
}
