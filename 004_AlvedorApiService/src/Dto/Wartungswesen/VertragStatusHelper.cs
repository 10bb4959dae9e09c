using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Shared.Exceptions;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

/// <summary>
/// Prüft die Angaben eines Wartungsvertrags und errechnet seinen Status nach denselben Regeln wie das Mapping
/// WartungVertraege → DtoVertrag (WartungExtensions.ResolveVertragStatus).
/// </summary>
internal class VertragStatusHelper : IVertragStatusHelper
{
    /// <summary>
    /// Throws before any status is resolved. A contract needs an AnlagenNummer, and an end before
    /// its start is rejected.
    /// </summary>
    public void EnsureIntegrity(DtoVertragBase vertrag)
    {
        if (string.IsNullOrEmpty(vertrag.AnlagenNummer))
        {
            throw new AlvedorArgumentException("Der Vertrag ist keiner Anlage zugeordnet.", nameof(vertrag.AnlagenNummer));
        }

        // Checked only when both dates are set. Comparing .Date lets an end on the start day pass,
        // whatever the times.
        if (vertrag.Beginn != null && vertrag.Ende != null && vertrag.Ende.Value.Date < vertrag.Beginn.Value.Date)
        {
            throw new AlvedorArgumentException($"Das Vertragsende {vertrag.Ende:d} liegt vor dem Vertragsbeginn {vertrag.Beginn:d}.", nameof(vertrag.Ende));
        }
    }

    public void ResolveVertragStatus(DtoVertragBase vertrag)
    {
        // A rejected offer wins over every other state, even a returned contract.
        vertrag.ResolvedStatus = vertrag.AngebotAbgelehnt == true ? ResolvedVertragStatus.AngebotAbgelehnt : Resolve(vertrag);
    }

    private static ResolvedVertragStatus Resolve(DtoVertragBase vertrag)
    {
        if (vertrag.VertragZurueck != true)
        {
            // Gedruckt, aber noch nicht unterschrieben zurück: beim Partner; sonst noch Angebot
            return vertrag.VertragGedrucktAm != null ? ResolvedVertragStatus.VertragAnPartnerGesendet : ResolvedVertragStatus.Angebot;
        }

        // Ohne Kündigung und Ende läuft der Vertrag ab seinem Beginn
        if (vertrag.Beginn != null && vertrag.KuendigungsDatum == null && vertrag.Ende == null)
        {
            return DateTime.Today < vertrag.Beginn.Value.Date ? ResolvedVertragStatus.VertragNochNichtGestartet : ResolvedVertragStatus.AktiverVertrag;
        }

        // Mit Ende läuft er bis zum Ende aus und ist danach abgelaufen
        if (vertrag.Ende != null)
        {
            // The comparison is by day: an Ende of today still counts as auslaufend, and only the
            // next day gives abgelaufen.
            return DateTime.Today <= vertrag.Ende.Value.Date ? ResolvedVertragStatus.VertragAuslaufend : ResolvedVertragStatus.VertragAbgelaufen;
        }

        // Reached for a returned contract without Beginn and Ende, or with a Kuendigung but no
        // Ende.
        return ResolvedVertragStatus.Unbekannt;
    }
}
