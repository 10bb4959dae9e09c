/*
 * Concrete order entity that takes all its order data from RegieBase. It adds two collections:
 * activities, and appointments of type MontStrgTermineRegie. It also declares two category code
 * constants.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Position;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values;

using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Regie
{
    public partial class Regie : RegieBase
    {
        /// <summary>Kategorie der Sammelprojekte (Baustellenlager) für Regie- bzw. Wartungsaufträge.</summary>
        public const string XRE = "XRE";
        public const string XWA = "XWA";

        /// <summary>
        /// Both collections start as empty HashSets, so items can be added to a new Regie right
        /// away. The public setters can still replace the collections, including with null.
        /// </summary>
        public Regie()
        {
            Aktivitaeten = new HashSet<WflowAktivitaetenRegie>();
            Termine = new HashSet<MontStrgTermineRegie>();
        }

        public ICollection<WflowAktivitaetenRegie> Aktivitaeten { get; set; }
        public ICollection<MontStrgTermineRegie> Termine { get; set; }
    }
}
