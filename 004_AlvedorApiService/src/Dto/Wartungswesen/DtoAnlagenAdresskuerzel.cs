/*
 * Extends the base, which holds the keys for the installation and billing addresses, with short
 * keys for six further roles. Together they cover eight roles, matching the roles of
 * DtoAnlagenAdressen.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoAnlagenAdresskuerzel : DtoAnlagenAdresskuerzelBase
    {
        public string AdresseEigentuemerKuerzel { get; set; }

        public string AdresseHausmeisterKuerzel { get; set; }

        public string AdresseHausverwalterKuerzel { get; set; }

        public string AdresseMieterKuerzel { get; set; }

        public string AdressePaechterKuerzel { get; set; }

        /// <summary>
        /// The one role here with no counterpart in DtoAnlageListungDruckInfos.
        /// </summary>
        public string AdresseLeistungsempfaengerKuerzel { get; set; }
    }
}
