/*
 * Configurable appointment entry with a label, text block, colours and an image index.
 * MontStrgTermine refers to it through BenutzerTyp and BenutzerStatus.
 */
using Alvedor.Api.Model.Values.Termindaten;

namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgEinstellungen
    {
        public int ArtId { get; set; }
        public System.Nullable<MontStrgEinstellungArt> Art { get; set; }
        public string Bezeichnung { get; set; }
        public string TextbausteinInhalt { get; set; }
        /// <summary>
        /// Both colours are nullable ints, so either can stay unset.
        /// </summary>
        public int? HintergrundFarbe { get; set; }
        public int? Textfarbe { get; set; }
        /// <summary>
        /// Definiert das ein Einstellungelement auch in der Anzeige verfügbar ist.
        /// </summary>
        public bool Anzeigen { get; set; }
        public int? ImageIndex { get; set; }
    }
}
