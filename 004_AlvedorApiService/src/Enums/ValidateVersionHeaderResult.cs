namespace Alvedor.Api.Service.Enums
{
    /// <summary>
    /// Valid is 0, so a default-initialized result reports a compatible caller. NoInformation is
    /// kept separate from ClientVersionFailed.
    /// </summary>
    public enum ValidateVersionHeaderResult
    {
        /// <summary>
        /// Der Aufrufer ist auf einem kompatiblen Stand zum aufgerufenen Service
        /// </summary>
        Valid,

        /// <summary>
        /// Die nötigen Informationen wurden abgefragt, Rückgabe verbleibt erst einmal auf Action()=>ValidateVersionHeaderResult.Valid
        /// </summary>
        NoInformation,

        /// <summary>
        /// Der Aufrufer ist nicht aktuell
        /// </summary>
        ClientVersionFailed
    }
}
