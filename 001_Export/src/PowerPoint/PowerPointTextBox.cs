using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Presentation;

namespace evrilix.ListLabel.Export.PowerPoint
{
    public class PowerPointTextBox : PowerPointShape
    {
        public PowerPointTextBox() : base (true)
        {
        }

        //method defined to distinguish between shape and textArea
        public new Shape Serialize()
        {
            // This hides rather than overrides, so calls through a PowerPointShape reference run
            // the base Serialize.
            return base.Serialize() as Shape;
        }
    }
}
