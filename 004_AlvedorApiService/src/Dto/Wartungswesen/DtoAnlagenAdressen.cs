/*
 * Groups the address, contact id and contact object for eight roles of an installation, including
 * a Leistungsempfaenger role that DtoAnlageListungDruckInfos lacks. It uses the plain DtoAdresse
 * and DtoAnsprechpartnerBase types rather than the complete variants. Being internal, it is
 * visible only inside this assembly. It is a plain holder with auto-properties; nothing ties an id
 * to its contact object.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using Adressen;

    internal class DtoAnlagenAdressen
    {
        public DtoAdresse AdresseAnlage { get; set; }

        /// <summary>
        /// Nullable, so an address can be set with no contact chosen.
        /// </summary>
        public long? AnsprechpartnerIdAnlage { get; set; }

        public DtoAnsprechpartnerBase AnsprechpartnerAnlage { get; set; }

        public DtoAdresse AdresseHausmeister { get; set; }

        public long? AnsprechpartnerIdHausmeister { get; set; }

        public DtoAnsprechpartnerBase AnsprechpartnerHausmeister { get; set; }

        public DtoAdresse AdresseHausverwalter { get; set; }

        public long? AnsprechpartnerIdHausverwalter { get; set; }

        public DtoAnsprechpartnerBase AnsprechpartnerHausverwalter { get; set; }

        public DtoAdresse AdresseMieter { get; set; }

        public long? AnsprechpartnerIdMieter { get; set; }

        public DtoAnsprechpartnerBase AnsprechpartnerMieter { get; set; }

        public DtoAdresse AdressePaechter { get; set; }

        public long? AnsprechpartnerIdPaechter { get; set; }

        public DtoAnsprechpartnerBase AnsprechpartnerPaechter { get; set; }

        /// <summary>
        /// This role exists here and in DtoAnlagenAdresskuerzel but not in the print DTO.
        /// </summary>
        public DtoAdresse AdresseLeistungsempfaenger { get; set; }

        public long? AnsprechpartnerIdLeistungsempfaenger { get; set; }

        public DtoAnsprechpartnerBase AnsprechpartnerLeistungsempfaenger { get; set; }

        public DtoAdresse AdresseEigentuemer { get; set; }

        public long? AnsprechpartnerIdEigentuemer { get; set; }

        public DtoAnsprechpartnerBase AnsprechpartnerEigentuemer { get; set; }

        public DtoAdresse AdresseRechnung { get; set; }

        public long? AnsprechpartnerIdRechnung { get; set; }

        public DtoAnsprechpartnerBase AnsprechpartnerRechnung { get; set; }
    }
}
