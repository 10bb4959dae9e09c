namespace evrilix.ListLabel.Export
{
    /// <summary>
    /// Hier definieren Sie die Farben der einzelnen Rahmen.
    /// Die Farben muessen als HexColor angegeben werden.
    /// </summary>
    public sealed class PropertyBorderColor
    {
        private HexColor _borderLeftColor;
        private HexColor _borderBottomColor;
        private HexColor _borderRightColor;
        private HexColor _borderTopColor;

        /// <summary>
        /// Mit diesem Konstruktor koennen Sie je Seite die entsprechende Farbe setzen.
        /// </summary>
        /// <param name="leftBorderColor">Linke Seite</param>
        /// <param name="bottomBorderColor">Untere Seite</param>
        /// <param name="rightBorderColor">Rechte Seite</param>
        /// <param name="topBorderColor">Obere Seite</param>
        public PropertyBorderColor(HexColor leftBorderColor, HexColor bottomBorderColor,
            HexColor rightBorderColor, HexColor topBorderColor)
        {
            // References are stored, not copied. The one-color constructor passes one instance to
            // all four sides, so a later HexColor.Set on it recolors every side.
            _borderLeftColor = leftBorderColor;
            _borderBottomColor = bottomBorderColor;
            _borderRightColor = rightBorderColor;
            _borderTopColor = topBorderColor;
        }
        /// <summary>
        /// Mit diesem Konstruktor setzen Sie alle vier Seiten mit der gleichen Farbe.
        /// </summary>
        public PropertyBorderColor(HexColor borderColorAll)
            :this(borderColorAll, borderColorAll, borderColorAll, borderColorAll) { }

        /// <summary>
        /// All four sides receive the same instance, so changing any one side through HexColor.Set
        /// changes all of them.
        /// </summary>
        public void Set(HexColor color)
        {
            _borderLeftColor = _borderBottomColor =_borderRightColor = _borderTopColor = color;
        }

        /// <summary>
        /// Getters return the stored instance, so modifying it changes this border's color.
        /// </summary>
        public HexColor BorderLeftColor { get { return _borderLeftColor; } }
        public HexColor BorderBottomColor { get { return _borderBottomColor; } }
        public HexColor BorderRightColor { get { return _borderRightColor; } }
        public HexColor BorderTopColor { get { return _borderTopColor; } }
    }
}
