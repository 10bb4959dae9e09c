/*
 * Parameter object for an activity in which every field is wrapped in DtoValue<T>. It derives from
 * DtoParameterBase through the DtoBase alias. The fields cover the linked process and address,
 * contact person, status, type, priority, subject, follow-up date, owner, privacy flag, twenty
 * user fields, department, creation, change and completion stamps, deadline, active reply kind and
 * appointment range.
 */
using Alvedor.Api.Model.Values;
using DtoBase = Alvedor.Api.Service.Dto.DtoParameterBase;

namespace Alvedor.Api.Service.Dto.Aktivitaeten
{
    public class DtoAktivitaetParameter : DtoBase
    {
        public DtoValue<AktivitaetVorgangsart> Vorgang { get; set; }
        public DtoValue<string> VorgangsNr { get; set; }
        public DtoValue<string> VorgangsNr2 { get; set; }
        public DtoValue<string> AdrNrGes { get; set; }

        /// <summary>
        /// The wrapped type is long, matching DtoAnsprechpartner.AnsprechpartnerId.
        /// </summary>
        public DtoValue<long> AnsprechpartnerId { get; set; }

        /// <summary>
        /// Status, PrioritaetId, Privat and most date fields wrap nullable types, so the wrapped
        /// value itself may be null. ArtId, TerminErhalten, AbteilungsNr, TerminVon and TerminBis
        /// wrap non-nullable types.
        /// </summary>
        public DtoValue<AktivitaetStatus?> Status { get; set; }
        public DtoValue<int> ArtId { get; set; }
        public DtoValue<bool> TerminErhalten { get; set; }
        public DtoValue<int?> PrioritaetId { get; set; }

        public DtoValue<string> Betreff { get; set; }

        public DtoValue<DateTime?> DatumWiedervorlage { get; set; }

        public DtoValue<string> EigentuemerId { get; set; }

        public DtoValue<bool?> Privat { get; set; }

        #region Benutzerfelder

        /// <summary>
        /// Fields 1–10 wrap strings and 11–20 wrap bool?. DtoArt supplies labels for all twenty but
        /// formats only for 1–10.
        /// </summary>
        public DtoValue<string> Benutzerfeld1 { get; set; }
        public DtoValue<string> Benutzerfeld2 { get; set; }
        public DtoValue<string> Benutzerfeld3 { get; set; }
        public DtoValue<string> Benutzerfeld4 { get; set; }
        public DtoValue<string> Benutzerfeld5 { get; set; }
        public DtoValue<string> Benutzerfeld6 { get; set; }
        public DtoValue<string> Benutzerfeld7 { get; set; }
        public DtoValue<string> Benutzerfeld8 { get; set; }
        public DtoValue<string> Benutzerfeld9 { get; set; }
        public DtoValue<string> Benutzerfeld10 { get; set; }
        public DtoValue<bool?> Benutzerfeld11 { get; set; }
        public DtoValue<bool?> Benutzerfeld12 { get; set; }
        public DtoValue<bool?> Benutzerfeld13 { get; set; }
        public DtoValue<bool?> Benutzerfeld14 { get; set; }
        public DtoValue<bool?> Benutzerfeld15 { get; set; }
        public DtoValue<bool?> Benutzerfeld16 { get; set; }
        public DtoValue<bool?> Benutzerfeld17 { get; set; }
        public DtoValue<bool?> Benutzerfeld18 { get; set; }
        public DtoValue<bool?> Benutzerfeld19 { get; set; }
        public DtoValue<bool?> Benutzerfeld20 { get; set; }

        #endregion

        public DtoValue<int> AbteilungsNr { get; set; }

        public DtoValue<string> UserErfasst { get; set; }
        public DtoValue<DateTime?> DatumErfasst { get; set; }

        public DtoValue<string> UserAenderung { get; set; }
        public DtoValue<DateTime?> DatumAenderung { get; set; }

        public DtoValue<string> UserErledigt { get; set; }
        public DtoValue<DateTime?> DatumErledigt { get; set; }

        public DtoValue<DateTime?> DatumZuErledigenBis { get; set; }

        public DtoValue<AktiveRueckmeldungArt?> AktiveRueckmeldungArt { get; set; }

        /// <summary>
        /// Non-nullable DateTime here, unlike the nullable TerminVon and TerminBis in
        /// DtoAktivitaetProperties.
        /// </summary>
        public DtoValue<DateTime> TerminVon { get; set; }
        public DtoValue<DateTime> TerminBis { get; set; }

    }
}
