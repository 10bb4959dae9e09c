/*
 * Carries everything one installation needs for a printed listing: its scalar fields, five child
 * lists (intervals, measurements, devices, contracts, orders) and address data for seven roles.
 * The address data sits in four parallel groups: short key, full DtoAdresseKomplett, contact id
 * and contact object, each covering Anlage, Eigentuemer, Hausmeister, Hausverwalter, Mieter,
 * Paechter and Rechnung. The class has only auto-properties, so nothing keeps a role's key,
 * address, id and contact in step. Whoever fills it decides which groups are set.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using System.Collections.Generic;

    using Adressen;

    using Alvedor.Api.Model.Values.Wartungswesen;

    public class DtoAnlageListungDruckInfos
    {
        /// <summary>
        /// Starts all five child lists empty so callers can add items or iterate without a null
        /// check. The setters are public, so a caller can still assign null afterwards.
        /// </summary>
        public DtoAnlageListungDruckInfos()
        {
            this.Geraete = new List<DtoGeraet>();
            this.Vertraege = new List<DtoVertrag>();
            this.Intervalle = new List<DtoIntervall>();
            this.Messdaten = new List<DtoMessdaten>();
            this.Auftraege = new List<DtoAuftrag>();
        }

        public string Anlagenummer { get; set; }

        /// <summary>
        /// The enum property defaults to its zero value when not set, since it is not nullable.
        /// </summary>
        public Anlagenart Anlageart { get; set; }

        public string AnlagenBemerkung { get; set; }

        public string AnlagenBezeichnung { get; set; }

        public string AnlagenInfoText { get; set; }

        public string AnlagenOrtBeschreibung { get; set; }

        public string AnlagenSelekt { get; set; }

        public string AnlagenMonteur { get; set; }

        public string AnlagenBrennstoffart { get; set; }

        public string AnlagenAbteilung { get; set; }

        public string Auftraggeber { get; set; }

        /// <summary>
        /// Kept as a string, so no numeric parsing or rounding of the hours happens in this object.
        /// </summary>
        public string StundenvorgabeLtVertrag { get; set; }

        /// <summary>
        /// Twenty free-text slots, numbered 1 to 20. Nothing in this class validates or limits
        /// them.
        /// </summary>
        public string AnlageBenutzerfeld1 { get; set; }

        public string AnlageBenutzerfeld2 { get; set; }

        public string AnlageBenutzerfeld3 { get; set; }

        public string AnlageBenutzerfeld4 { get; set; }

        public string AnlageBenutzerfeld5 { get; set; }

        public string AnlageBenutzerfeld6 { get; set; }

        public string AnlageBenutzerfeld7 { get; set; }

        public string AnlageBenutzerfeld8 { get; set; }

        public string AnlageBenutzerfeld9 { get; set; }

        public string AnlageBenutzerfeld10 { get; set; }

        public string AnlageBenutzerfeld11 { get; set; }

        public string AnlageBenutzerfeld12 { get; set; }

        public string AnlageBenutzerfeld13 { get; set; }

        public string AnlageBenutzerfeld14 { get; set; }

        public string AnlageBenutzerfeld15 { get; set; }

        public string AnlageBenutzerfeld16 { get; set; }

        public string AnlageBenutzerfeld17 { get; set; }

        public string AnlageBenutzerfeld18 { get; set; }

        public string AnlageBenutzerfeld19 { get; set; }

        public string AnlageBenutzerfeld20 { get; set; }

        /// <summary>
        /// Lists are exposed as IList, so a caller may assign any implementation, including a
        /// fixed-size array.
        /// </summary>
        public IList<DtoIntervall> Intervalle { get; set; }

        public IList<DtoMessdaten> Messdaten { get; set; }

        public IList<DtoGeraet> Geraete { get; set; }

        public IList<DtoVertrag> Vertraege { get; set; }

        public IList<DtoAuftrag> Auftraege { get; set; }

        /// <summary>
        /// Short keys per role; each has a full address property and a contact pair further below.
        /// </summary>
        public string AdresseAnlageKuerzel { get; set; }

        public string AdresseEigentuemerKuerzel { get; set; }

        public string AdresseHausmeisterKuerzel { get; set; }

        public string AdresseHausverwalterKuerzel { get; set; }

        public string AdresseMieterKuerzel { get; set; }

        public string AdressePaechterKuerzel { get; set; }

        public string AdresseRechnungKuerzel { get; set; }

        /// <summary>
        /// Full address objects; any of them may stay null when a role has no address.
        /// </summary>
        public DtoAdresseKomplett AdresseAnlage { get; set; }

        public DtoAdresseKomplett AdresseEigentuemer { get; set; }

        public DtoAdresseKomplett AdresseHausmeister { get; set; }

        public DtoAdresseKomplett AdresseHausverwalter { get; set; }

        public DtoAdresseKomplett AdresseMieter { get; set; }

        public DtoAdresseKomplett AdressePaechter { get; set; }

        public DtoAdresseKomplett AdresseRechnung { get; set; }

        /// <summary>
        /// Nullable, so a role can carry an address while having no contact id.
        /// </summary>
        public long? AnsprechpartnerIdAnlage { get; set; }

        public long? AnsprechpartnerIdEigentuemer { get; set; }

        public long? AnsprechpartnerIdHausmeister { get; set; }

        public long? AnsprechpartnerIdHausverwalter { get; set; }

        public long? AnsprechpartnerIdMieter { get; set; }

        public long? AnsprechpartnerIdPaechter { get; set; }

        public long? AnsprechpartnerIdRechnung { get; set; }

        /// <summary>
        /// Contact objects; nothing here checks that they match the ids above.
        /// </summary>
        public DtoAnsprechpartner AnsprechpartnerAnlage { get; set; }

        public DtoAnsprechpartner AnsprechpartnerEigentuemer { get; set; }

        public DtoAnsprechpartner AnsprechpartnerHausmeister { get; set; }

        public DtoAnsprechpartner AnsprechpartnerHausverwalter { get; set; }

        public DtoAnsprechpartner AnsprechpartnerMieter { get; set; }

        public DtoAnsprechpartner AnsprechpartnerPaechter { get; set; }

        public DtoAnsprechpartner AnsprechpartnerRechnung { get; set; }
    }
}
