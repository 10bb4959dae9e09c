namespace evrilix.ListLabel.Export.Word.Properties
{
    /// <summary>
    /// Specifies the fill type of a paint operation.
    /// </summary>
    public enum FillTypeValues
    {
        /// <summary>
        /// Solid.
        /// </summary>
        Solid = 1,

        /// <summary>
        /// Horizontal gradient.
        /// </summary>
        GradientHorizontal = 2,

        /// <summary>
        /// Vertical gradient.
        /// </summary>
        GradientVertical = 3
    }
}
