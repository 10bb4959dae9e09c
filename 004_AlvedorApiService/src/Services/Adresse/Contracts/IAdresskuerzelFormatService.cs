namespace Alvedor.Api.Service.Services.Adresse.Contracts
{
    internal interface IAdresskuerzelFormatService
    {
        /// <summary>
        /// Returns nothing, so an invalid new Adresskuerzel can only be reported by throwing.
        /// </summary>
        void ValidateNewAdresskuerzel(string newAdresskuerzel);

        /// <summary>
        /// Führende (linke) und nachgestellte (rechte) Asterix in eckigen Klammern ([ ]) werden entfernt, wenn vorhanden.
        /// </summary>
        /// <returns>Adresskürzel ohne die genannten Besonderheiten</returns>
        string GetCleanedAdressKuerzel(string newAdresskuerzel);
    }
}
