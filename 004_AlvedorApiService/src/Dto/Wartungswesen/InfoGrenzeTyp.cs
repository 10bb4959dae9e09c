namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    /// <summary>
    /// @WartungsGrenztage
    /// @typ = "ueberfaellige"
    /// @typ = "vereinbarte"
    /// @typ = "stoerungen"
    /// </summary>
    public enum InfoGrenzeTyp
    {
        /// <summary>
        /// Member names are singular while the typ strings above are plural. ToString does not
        /// produce those strings.
        /// </summary>
        Ueberfaellig,
        Vereinbart,
        Stoerung
    }
}
