/*
 * Holds the identity, date and flag fields shared by the Vertrag DTOs, together with a nullable
 * ResolvedStatus. The obsolete Status property is computed from ResolvedStatus and maps it onto
 * VertragStatusArt.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoVertragBase
{
    public int Id { get; set; }
    public string VertragsNr { get; set; }
    public string Bezeichnung { get; set; }
    public string AnlagenNummer { get; set; }
    public Anlagenart Anlagenart { get; set; }
    public DateTime? Beginn { get; set; }
    public DateTime? Ende { get; set; }
    public DateTime? KuendigungsDatum { get; set; }
    public DateTime? VertragGedrucktAm { get; set; }
    public bool? VertragZurueck { get; set; }
    public bool? AngebotAbgelehnt { get; set; }
    public ResolvedVertragStatus? ResolvedStatus { get; set; }

    /// <summary>
    /// AngebotAbgelehnt == true overrides everything and yields AngebotLiegtVor; null or false
    /// falls through to the switch. The switch merges several states: Unbekannt and Angebot both
    /// become Vertragsangebot, and VertragNochNichtGestartet becomes VertragAnPartnerGesendet. A
    /// null ResolvedStatus, or any unlisted value, reaches the discard arm and gives
    /// Vertragsangebot. Example: ResolvedStatus AktiverVertrag with AngebotAbgelehnt null gives
    /// VertragAktiv.
    /// </summary>
    [Obsolete("Bitte ResolvedStatus verwenden")]
    public VertragStatusArt Status => AngebotAbgelehnt == true
        ? VertragStatusArt.AngebotLiegtVor
        : ResolvedStatus switch
        {
            ResolvedVertragStatus.Unbekannt => VertragStatusArt.Vertragsangebot,
            ResolvedVertragStatus.Angebot => VertragStatusArt.Vertragsangebot,
            ResolvedVertragStatus.VertragAnPartnerGesendet => VertragStatusArt.VertragAnPartnerGesendet,
            ResolvedVertragStatus.AngebotLiegtVor => VertragStatusArt.AngebotLiegtVor,
            ResolvedVertragStatus.VertragNochNichtGestartet => VertragStatusArt.VertragAnPartnerGesendet,
            ResolvedVertragStatus.AktiverVertrag => VertragStatusArt.VertragAktiv,
            ResolvedVertragStatus.VertragAuslaufend => VertragStatusArt.VertragAuslaufend,
            ResolvedVertragStatus.VertragAbgelaufen => VertragStatusArt.VertragAbgelaufen,
            _ => VertragStatusArt.Vertragsangebot
        };
}
