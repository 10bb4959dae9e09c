/*
 * Search categories with explicit values 0 to 22 and plural display names, where every number is
 * fixed, so reordering the members keeps the values that are exchanged with other code.
 */
using System.ComponentModel.DataAnnotations;

namespace Alvedor.Api.Service.Enums.Vorgangssuche
{
    /// <summary>
    /// Kommt von der Webanwendung
    /// </summary>
    public enum LookupType
    {
        /// <summary>
        /// Because 0 is default(LookupType), a field that is never assigned reads as Unbekannt.
        /// </summary>
        [Display(Name = "Unbekannt")]
        Unbekannt = 0,
        [Display(Name = "Projekte")]
        Projekt = 1,
        [Display(Name = "Regien")]
        Regie = 2,
        [Display(Name = "Wartungsanlagen")]
        Wartungsanlage = 3,
        /// <summary>
        /// ErgebnisArt gives this same number, 4, to its Wartung member.
        /// </summary>
        [Display(Name = "Wartungsaufträge")]
        Wartungsauftrag = 4,
        [Display(Name = "Adressen")]
        Adresse = 5,
        [Display(Name = "Aktivitäten")]
        Aktivitaet = 6,
        [Display(Name = "Geräte")]
        Geraet = 7,
        [Display(Name = "Personal und Eingabemittel")]
        Personal = 8,
        [Display(Name = "Arbeitszeitberichte")]
        Arbeitszeitbericht = 9,
        [Display(Name = "Kassenbelege")]
        Kassenbeleg = 10,
        [Display(Name = "Wartungsverträge")]
        Wartungsvertrag = 11,
        /// <summary>
        /// From here to 21, the members that ErgebnisArt also has carry the same numbers, e.g.
        /// Rechnung is 17 in both.
        /// </summary>
        [Display(Name = "Bestellungen")]
        Bestellung = 12,
        [Display(Name = "Bestellpositionen")]
        BestellungPosition = 13,
        [Display(Name = "Mahnungen")]
        Mahnung = 14,
        [Display(Name = "Montageaufträge (MA)")]
        Montageauftrag = 15,
        [Display(Name = "Eingangsrechnungen")]
        Eingangsrechnung = 16,
        [Display(Name = "Rechnungen")]
        Rechnung = 17,
        /// <summary>
        /// Like 5 to 11, 13, 14 and 22, this value 18 has no ErgebnisArt member with the same
        /// number.
        /// </summary>
        [Display(Name = "Gutschriften")]
        Gutschrift = 18,
        [Display(Name = "Angebote")]
        Angebot = 19,
        [Display(Name = "Wartungsgruppenanlagen")]
        Wartungsgruppenanlage = 20,
        [Display(Name = "Wartungsrahmenanlagen")]
        Wartungsrahmenanlage = 21,
        /// <summary>Veraltet: wird in der Suche nicht mehr angeboten.</summary>
        [Display(Name = "Kontakte")]
        Kontakt = 22
    }
}
