using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using evrilix.ListLabel.Export.Word.Properties;

namespace evrilix.ListLabel.Export.Word
{
    /// <summary>
    /// Defines an oval inside the WordML document
    /// </summary>
    public class WordOval : WordObject
    {
        private WordOvalProperties _properties;

        /// <summary>
        /// Stores the position and shape information
        /// of the oval in the Word document
        /// </summary>
        public WordOvalProperties Properties
        {
            get
            {
                return _properties;
            }
        }

        /// <summary>
        /// Initializes a new instance of the WordOval class
        /// </summary>
        public WordOval()
        {
            _properties = new WordOvalProperties();
        }

        /// <summary>
        /// Exports the specific instance of the WordOval object into an element
        /// which is compatible with the Word document standard.
        /// </summary>
        public OpenXmlElement Serialize()
        {
            // Same as GenerateObject; each call builds a new element tree.
            return GenerateObject();
        }

        /// <summary>
        /// Generates the WordML code of this specific WordOval object
        /// </summary>
        public override OpenXmlElement GenerateObject()
        {
            WordprocessingShape objShape = new WordprocessingShape();

            NonVisualDrawingShapeProperties objNonVisualDrawingShapeProperties = new NonVisualDrawingShapeProperties();

            // Insets are in EMUs, 914400 per inch: 91440 is 0.1 inch left and right, 45720 is 0.05
            // inch top and bottom.
            TextBodyProperties objTextBodyProperties =
              new TextBodyProperties()
              {
                  Rotation = 0,
                  UseParagraphSpacing = false,
                  VerticalOverflow = TextVerticalOverflowValues.Overflow,
                  HorizontalOverflow = TextHorizontalOverflowValues.Overflow,
                  Vertical = TextVerticalValues.Horizontal,
                  Wrap = TextWrappingValues.Square,
                  LeftInset = 91440,
                  TopInset = 45720,
                  RightInset = 91440,
                  BottomInset = 45720,
                  ColumnCount = 1,
                  ColumnSpacing = 0,
                  RightToLeftColumns = false,
                  FromWordArt = false,
                  Anchor = TextAnchoringTypeValues.Top,
                  AnchorCenter = false,
                  ForceAntiAlias = false,
                  CompatibleLineSpacing = true,
              };

            // TextNoShape with an empty adjust list leaves the text unwarped.
            PresetTextWrap objPresetTextWrap = new PresetTextWrap()
            {
                Preset = TextShapeValues.TextNoShape
            };

            AdjustValueList objAdjustValueList = new AdjustValueList();

            objPresetTextWrap.Append(objAdjustValueList);

            // The oval keeps its size whatever the text; the overflow settings let text spill past
            // it.
            NoAutoFit objNoAutoFit = new NoAutoFit();

            // Inside the body properties the text warp must come before the autofit element.
            objTextBodyProperties.Append(objPresetTextWrap);
            objTextBodyProperties.Append(objNoAutoFit);

            // The shape schema expects non-visual properties, then shape properties, then body
            // properties; reordering breaks validation.
            objShape.Append(objNonVisualDrawingShapeProperties);
            objShape.Append(Properties.Serialize());
            objShape.Append(objTextBodyProperties);

            return objShape;
        }
    }
}
