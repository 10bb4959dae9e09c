/*
 * Contact person of an address, holding its name (from the base class), salutation, remark,
 * birthday, five user fields and its own contact list. AnsprechpartnerId starts at -1 and doubles
 * as IMinusOneToNull.Id. It is a long, so no narrowing takes place, unlike the int ids of the
 * salutation and bank types.
 */
using Alvedor.Api.Service.Serialization;
using System;

namespace Alvedor.Api.Service.Dto.Adressen
{
    public class DtoAnsprechpartner : DtoAnsprechpartnerBase, IMinusOneToNull
    {
        public DtoAnrede Anrede { get; set; }
        public string Zusatz { get; set; }
        public string Bemerkung { get; set; }
        public DateTime? Geburtstag { get; set; }

        public string BenutzerFeld1 { get; set; }
        public string BenutzerFeld2 { get; set; }
        public string BenutzerFeld3 { get; set; }
        public string BenutzerFeld4 { get; set; }
        public string BenutzerFeld5 { get; set; }

        public long AnsprechpartnerId { get; set; } = -1;

        /// <summary>
        /// Starts empty, not null, so callers can enumerate it without a check.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Alvedor.Api.Service.Dto.Adressen.DtoKontakt> Kontakte { get; set; } = System.Array.Empty<Alvedor.Api.Service.Dto.Adressen.DtoKontakt>();

        long IMinusOneToNull.Id { get => AnsprechpartnerId; set => AnsprechpartnerId = value; }
    }

    /// <summary>
    /// Holds only the two name parts, which DtoAnsprechpartner extends.
    /// </summary>
    public class DtoAnsprechpartnerBase
    {
        public string Nachname { get; set; }
        public string Vorname { get; set; }
    }
}
