/*
 * Result kinds with display and group names, where the numbers up to 21 reuse the
 * Vorgangssuche.LookupType numbering, e.g. Bestellung is 12 in both.
 */
using System.ComponentModel.DataAnnotations;

namespace Alvedor.Api.Service.Enums.Vorgangsanzeige
{ 
public enum ErgebnisArt
{
    [Display(Name = "Projekt", GroupName = "Projekte")] Projekt = 1,
    [Display(Name = "Regie", GroupName = "Regien")] Regie = 2,
    [Display(Name = "Wartungsanlage", GroupName = "Wartungen")] Wartungsanlage = 3,
    /// <summary>
    /// Wartung uses 4, which is the value of Wartungsauftrag in Vorgangssuche.LookupType.
    /// </summary>
    [Display(Name = "Wartung", GroupName = "Wartungen")] Wartung = 4,
    [Display(Name = "Bestellung", GroupName = "Bestellungen")] Bestellung = 12,
    [Display(Name = "Montageauftrag", GroupName = "Montageaufträge (MA)")] Montageauftrag = 15,
    [Display(Name = "Eingangsrechnung", GroupName = "Eingangsrechnungen")] Eingangsrechnung = 16,
    [Display(Name = "Rechnung", GroupName = "Rechnungen")] Rechnung = 17,
    [Display(Name = "Angebot", GroupName = "Angebote")] Angebot = 19,
    [Display(Name = "Wartungsgruppenanlage", GroupName = "Wartungen")] Wartungsgruppenanlage = 20,
    [Display(Name = "Wartungsrahmenanlage", GroupName = "Wartungen")] Wartungsrahmenanlage = 21,
    /// <summary>
    /// RegieZuProjekt is shown as Regie but grouped under Projekte, and it takes 30, outside the
    /// LookupType range.
    /// </summary>
    [Display(Name = "Regie", GroupName = "Projekte")] RegieZuProjekt = 30,
    [Display(Name = "Nachtrag", GroupName = "Nachträge")] Nachtrag = 31
}
}
