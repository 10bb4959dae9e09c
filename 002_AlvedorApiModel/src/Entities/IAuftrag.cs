/*
 * Lists the settable members that order types share, including two AdrAdressen references,
 * ProjektAdresse and RechnungsAdresse, and ProjAnlage, a DateTime that may be null.
 */
using System;
using Alvedor.Api.Model.Entities.Adressen;

namespace Alvedor.Api.Model.Entities
{
    /// <summary>
    /// Interface für Projekt, Regie, Wartung
    /// </summary>
    public interface IAuftrag
    {
        string ProjNr { get; set; }

        string ProjBezeichnung { get; set; }

        string Auftraggeber { get; set; }

        string ExterneAuftragsnr { get; set; }

        AdrAdressen ProjektAdresse { get; set; }

        AdrAdressen RechnungsAdresse { get; set; }

        DateTime? ProjAnlage { get; set; }
    }
}
