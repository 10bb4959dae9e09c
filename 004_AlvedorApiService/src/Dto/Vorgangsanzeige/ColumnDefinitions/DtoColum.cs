namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions
{

    #region Vorgangsanzeige - Columns

    /// <summary>
    /// Shared column data. EntityType and Format can only be written by derived classes, which take
    /// them from the target property's attribute.
    /// </summary>
    public abstract class DtoColumBase
    {
        public int ColumnId { get; set; }

        /// <summary>
        /// should be set from the source not from the destination
        /// </summary>
        public string EntityType { get; protected set; }

        /// <summary>
        /// should be set from the source not from the destination
        /// </summary>
        public string Format { get; protected set; }

        public string Name { get; set; }
    }
    #endregion
}
