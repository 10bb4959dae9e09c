/*
 * Represents one numbered Aufmass under an AufmassKopf: Nummer and Text identify it, Benutzer1 to
 * Benutzer10 are free user fields, DA11Exportiert is a nullable export flag, and created, changed
 * and checked stamps record the edit trail. Its Blaetter hold the AufmassBlatt entries beneath it.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Projekt
{
#nullable disable
    public class AufmassNr
    {
        public AufmassNr()
        {
            // Blaetter starts as an empty set so Blatt entries can be added before the object is
            // saved or loaded.
            Blaetter = new HashSet<AufmassBlatt>();
        }

        public int AufmassNrId { get; set; }
        public int? AufmassKopfId { get; set; }
        public AufmassKopf AufmassKopf { get; set; }
        public int? Nummer { get; set; }
        public string Text { get; set; }
        public string Benutzer1 { get; set; }
        public string Benutzer2 { get; set; }
        public string Benutzer3 { get; set; }
        public string Benutzer4 { get; set; }
        public string Benutzer5 { get; set; }
        public string Benutzer6 { get; set; }
        public string Benutzer7 { get; set; }
        public string Benutzer8 { get; set; }
        public string Benutzer9 { get; set; }
        public string Benutzer10 { get; set; }
        public bool? DA11Exportiert { get; set; }
        public string GeaendertVon { get; set; }
        public DateTime? GeaendertAm { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }
        public string GeprueftVon { get; set; }
        public DateTime? GeprueftAm { get; set; }

        public ICollection<AufmassBlatt> Blaetter { get; set; }
    }
}
