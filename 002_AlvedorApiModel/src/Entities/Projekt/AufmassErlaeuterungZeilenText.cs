/*
 * Stores one text entry of a Projekt, with Art as an optional byte, that AufmassPosition rows can
 * reference in two roles.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Projekt
{
#nullable disable
    public class AufmassErlaeuterungZeilenText
    {
        public AufmassErlaeuterungZeilenText()
        {
            // Two sets are kept because AufmassPosition points to this type twice, through
            // Erlaeuterung and ZeilenText; each set starts empty.
            Erlaeuterungen = new HashSet<AufmassPosition>();
            Zeilentexte = new HashSet<AufmassPosition>();
        }

        public int AufmassErlaeuterungZeilenTextId { get; set; }
        public string Erlaeuterung { get; set; }
        public string TextNr { get; set; }
        public string Text { get; set; }
        public byte? Art { get; set; }
        public string ProjNr { get; set; }
        public Projekt Projekt { get; set; }

        public ICollection<AufmassPosition> Erlaeuterungen { get; set; }
        public ICollection<AufmassPosition> Zeilentexte { get; set; }
    }
}
