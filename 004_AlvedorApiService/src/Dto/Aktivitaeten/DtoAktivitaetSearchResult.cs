using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Dto.Aktivitaeten
{

    /// <summary>
    /// One row of an activity search. Nullable fields stay null when the activity has no such
    /// value.
    /// </summary>
    public class DtoAktivitaetSearchResult
    {
        public int AktivitaetenId { get; set; }
        
        /// <summary>
        /// Aktivität ist mit einem Vorgang verknüpft.
        /// </summary>
        /// <value>Vorgangsart</value>
        public AktivitaetVorgangsart? Vorgang { get; set; }
        public string VorgangsNr { get; set; }
        /// <summary>
        /// Matchcode der Adresse.
        /// </summary>
        /// <value>Adresse</value>
        public string AdrNrGes { get; set; }


        /// <summary>
        /// Konfiguration, die bestimmt, wie die Aktivität behandelt wird.
        /// </summary>
        public DtoArtBase Art { get; set; }
        /// <summary>
        /// Betreff der Aktivität
        /// </summary>
        public string Betreff { get; set; }
        /// <summary>
        /// Zuständige Person für die Aktivität
        /// </summary>
        public string EigentuemerId { get; set; }

        /// <summary>
        /// Aktueller Status der Aktivität
        /// </summary>
        public AktivitaetStatus? Status { get; set; }
        /// <summary>
        /// Verknüpfter Termin.
        /// </summary>
        public Dto.Termin.DtoTerminBase Termin { get; set; }


        public string UserErfasst { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime DatumErfasst { get; set; }
        public DateTime? DatumZuErledigenBis { get; set; }

    }
}
