/*
 * Abstract base holding the fields that facility records share. These are identification, twenty
 * free user fields, owner and invoice addresses each with an optional contact person, and creation
 * and change audit data. It also holds further contact texts, lock holder and time, and
 * collections of special prices, extra-info counts, contracts and intervals. The constructor gives
 * all four collections an empty HashSet, so derived records start with usable, empty collections.
 */
using System;
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public abstract class DtoAnlageBase
    {
        /// <summary>
        /// Protected, so it runs only through derived classes; it fills all four collections so
        /// that a new instance never starts with null, although the public setters can still assign
        /// null later.
        /// </summary>
        protected DtoAnlageBase()
        {
            Sonderpreise = new HashSet<DtoSonderpreis>();
            ZusatzInfosAnzahl = new HashSet<DtoAnlagenZusatzInfosAnzahl>();
            Vertraege = new HashSet<DtoVertrag>();
            Intervalle = new HashSet<DtoIntervall>();
        }

        public string AnlagenNr { get; set; }

        public int Abteilungsnummer { get; set; }

        public string Bemerkung { get; set; }

        public string Bezeichnung { get; set; }

        /// <summary>
        /// The first of twenty numbered free-text fields, Benutzerfeld1 to Benutzerfeld20; none of
        /// them has a constraint in this class.
        /// </summary>
        public string Benutzerfeld1 { get; set; }

        public string Benutzerfeld2 { get; set; }

        public string Benutzerfeld3 { get; set; }

        public string Benutzerfeld4 { get; set; }

        public string Benutzerfeld5 { get; set; }

        public string Benutzerfeld6 { get; set; }

        public string Benutzerfeld7 { get; set; }

        public string Benutzerfeld8 { get; set; }

        public string Benutzerfeld9 { get; set; }

        public string Benutzerfeld10 { get; set; }

        public string Benutzerfeld11 { get; set; }

        public string Benutzerfeld12 { get; set; }

        public string Benutzerfeld13 { get; set; }

        public string Benutzerfeld14 { get; set; }

        public string Benutzerfeld15 { get; set; }

        public string Benutzerfeld16 { get; set; }

        public string Benutzerfeld17 { get; set; }

        public string Benutzerfeld18 { get; set; }

        public string Benutzerfeld19 { get; set; }

        public string Benutzerfeld20 { get; set; }

        /// <summary>
        /// The owner address, with its contact person given both as an id and as a full object;
        /// nothing here keeps the id and the object in step.
        /// </summary>
        public DtoAdresse AdresseEigentuemer { get; set; }

        public long? AnsprechpartnerIdEigentuemer { get; set; }

        public DtoAnsprechpartnerBase AnsprechpartnerEigentuemer { get; set; }

        /// <summary>
        /// Non-nullable, so an unset creation date is DateTime.MinValue, unlike the nullable change
        /// date.
        /// </summary>
        public DateTime ErfasstDatum { get; set; }

        public string ErfasstUser { get; set; }

        public DateTime? GeaendertDatum { get; set; }

        public string GeaendertUser { get; set; }

        public string InfoText { get; set; }

        public string Monteur { get; set; }

        /// <summary>
        /// The invoice address, paired with a contact id and a contact object in the same way as
        /// the owner address.
        /// </summary>
        public DtoAdresse AdresseRechnung { get; set; }

        public long? AnsprechpartnerIdRechnung { get; set; }

        public DtoAnsprechpartnerBase AnsprechpartnerRechnung { get; set; }

        public string Selekt { get; set; }

        public string ZuProjNr { get; set; }

        public string Rufname { get; set; }

        public string EntstandenAusProjNr { get; set; }

        public string Ansprechzeiten { get; set; }

        public string AnsprechpartnerVorOrt { get; set; }

        public string PositionAnsprechpartner { get; set; }

        public string RufnummerAnsprechpartner { get; set; }

        public string Organisation { get; set; }

        public string ZuBeachten { get; set; }

        public IEnumerable<DtoSonderpreis> Sonderpreise { get; set; }

        public IEnumerable<DtoAnlagenZusatzInfosAnzahl> ZusatzInfosAnzahl { get; set; }

        public IEnumerable<DtoVertrag> Vertraege { get; set; }

        public IEnumerable<DtoIntervall> Intervalle { get; set; }

        /// <summary>
        /// The lock holder and the lock time; nothing in this class sets, clears or checks them.
        /// </summary>
        public string LockUser { get; set; }

        public DateTime? LockDate { get; set; }

        public int? Kondition { get; set; }
    }
}
