/*
 * Rectangle shape that only adds a Serialize narrowing the base result to a presentation Shape, or
 * null.
 */
using DocumentFormat.OpenXml.Presentation;

namespace evrilix.ListLabel.Export.PowerPoint
{
    class PowerPointRect : PowerPointShape
    {

        public PowerPointRect()
        {

        }
        public new Shape Serialize()
        {
            return base.Serialize() as Shape;
        }

    }

}
