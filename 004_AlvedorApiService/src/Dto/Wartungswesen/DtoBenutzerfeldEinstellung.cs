/*
 * Configures one user-defined field: its slot index, label, whether it is active or required, its
 * allowed choice texts, its numeric range and its type.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using System.Collections.Generic;

    public class DtoBenutzerfeldEinstellung
    {
        public int Index { get; set; }

        public string Bezeichnung { get; set; }

        public bool Aktiv { get; set; }

        public bool Pflichtfeld { get; set; }

        /// <summary>
        /// Has no initializer, so it is null unless set.
        /// </summary>
        public IEnumerable<string> AuswahlTexte { get; set; }

        /// <summary>
        /// A decimal range bound. Nothing here checks that ZahlVon is at most ZahlBis.
        /// </summary>
        public decimal ZahlVon { get; set; }

        public decimal ZahlBis { get; set; }

        public BenutzerfeldTyp Typ { get; set; }
    }
}
