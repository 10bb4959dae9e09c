/*
 * Fills the four address slots of a mounting order for printing. It collects the non-empty address
 * keys, loads their details in one batch, and gives each slot the first loaded entry whose
 * AdrNrGes equals its key. If the main or invoice address is still null afterwards, it reads a
 * MontJourn row with the same order number and builds those addresses from the stored fields. The
 * DTO passed in is changed in place and nothing is returned.
 */
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;
using Alvedor.Api.Service.Services.Druck;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurDruckService : DruckService, IMobilerMonteurDruckService
    {
        /// <summary>
        /// The order must not be null, because its number is read for the log before any check.
        /// </summary>
        private async Task PatchAdressenAsync(DtoMontageauftrag montageAuftrag)
        {
            Logger.LogTrace("{Method} ({montageAuftrag})", nameof(PatchAdressenAsync), montageAuftrag.Montageauftragsnummer);

            // Only non-empty keys are collected, so the batch load gets no blank keys. A key used
            // for two slots, such as the same main and invoice address, is added twice.
            var adressKuerzels = new List<string>();
            if (!string.IsNullOrEmpty(montageAuftrag.AdresseKuerzel)) { adressKuerzels.Add(montageAuftrag.AdresseKuerzel); }
            if (!string.IsNullOrEmpty(montageAuftrag.RechnungAdresseKuerzel)) { adressKuerzels.Add(montageAuftrag.RechnungAdresseKuerzel); }
            if (!string.IsNullOrEmpty(montageAuftrag.BauherrAdresseKuerzel)) { adressKuerzels.Add(montageAuftrag.BauherrAdresseKuerzel); }
            if (!string.IsNullOrEmpty(montageAuftrag.ProjektAdresseKuerzel)) { adressKuerzels.Add(montageAuftrag.ProjektAdresseKuerzel); }

            var adressen = (await _adresseService.LoadAdressenDetailsAsync(adressKuerzels)).ToList();

            // The ! only silences the nullable warning. When no loaded address matches, the slot
            // becomes null, which triggers the journal fallback for the main and invoice slots.
            // Builder and project slots stay null. A slot whose key is empty is left as it was.
            if (!string.IsNullOrEmpty(montageAuftrag.AdresseKuerzel)) { montageAuftrag.Adresse = adressen.FirstOrDefault(adresse => adresse.AdrNrGes == montageAuftrag.AdresseKuerzel)!; }
            if (!string.IsNullOrEmpty(montageAuftrag.RechnungAdresseKuerzel)) { montageAuftrag.RechnungAdresse = adressen.FirstOrDefault(adresse => adresse.AdrNrGes == montageAuftrag.RechnungAdresseKuerzel)!; }
            if (!string.IsNullOrEmpty(montageAuftrag.BauherrAdresseKuerzel)) { montageAuftrag.BauherrAdresse = adressen.FirstOrDefault(adresse => adresse.AdrNrGes == montageAuftrag.BauherrAdresseKuerzel)!; }
            if (!string.IsNullOrEmpty(montageAuftrag.ProjektAdresseKuerzel)) { montageAuftrag.ProjektAdresse = adressen.FirstOrDefault(adresse => adresse.AdrNrGes == montageAuftrag.ProjektAdresseKuerzel)!; }

            // Wenn eine Adresse oder eine Rechnungsadresse fehlt, muss sie aus dem Journal holen (weil Inaktive Adressen).
            if (montageAuftrag.Adresse == null || montageAuftrag.RechnungAdresse == null)
            {
                // There is no ordering, so if several journal rows match, the first one the
                // database returns is used.
                var journalRecord = await _ctx.MontJourn
                    .Where(m => m.Montageauftragsnummer == montageAuftrag.Montageauftragsnummer)
                    .Select(m => new
                    {
                        m.Vorname,
                        m.Zusatz,
                        m.Name,
                        m.Strasse,
                        m.PLZ,
                        m.Ort,
                        m.Kontakt1,
                        m.Kontakt2,
                        m.Kontakt3,
                        m.RechName,
                        m.RechVorname,
                        m.RechZusatz,
                        m.RechStrasse,
                        m.RechPLZ,
                        m.RechOrt
                    })
                    .FirstOrDefaultAsync();

                // Without a journal row, any missing main or invoice address stays null.
                if (journalRecord != null)
                {
                    // Only null slots are built, so an address loaded above is never replaced. The
                    // three journal contacts map in a fixed order to phone, mobile and email.
                    if (montageAuftrag.Adresse == null) { montageAuftrag.Adresse = new DtoAdresseDetails { Vorname = journalRecord.Vorname, Zusatz = journalRecord.Zusatz, Name = journalRecord.Name, Strasse = journalRecord.Strasse, Ort = new DtoOrt { Ort = journalRecord.Ort, Plz = journalRecord.PLZ }, Hauptkontakt1 = new DtoKontakt { Kontaktart = Kontaktart.Telefon, Kontakt = journalRecord.Kontakt1 }, Hauptkontakt2 = new DtoKontakt { Kontaktart = Kontaktart.Mobil, Kontakt = journalRecord.Kontakt2 }, Hauptkontakt3 = new DtoKontakt { Kontaktart = Kontaktart.EMail, Kontakt = journalRecord.Kontakt3 } }; }
                    // The invoice address built from the journal carries name, street and place,
                    // with no contacts.
                    if (montageAuftrag.RechnungAdresse == null) { montageAuftrag.RechnungAdresse = new DtoAdresseDetails { Vorname = journalRecord.RechVorname, Zusatz = journalRecord.RechZusatz, Name = journalRecord.RechName, Strasse = journalRecord.RechStrasse, Ort = new DtoOrt { Ort = journalRecord.RechOrt, Plz = journalRecord.RechPLZ } }; }
                }
            }
        }
    }
}
