using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

/// <summary>
/// Auswahl aus einer Liste von Anlagen (WartungAuftragService, WartungGeraeteService).
/// </summary>
public static class DtoAnlageInfoExtensions
{
    /// <summary>Die Anlagennummern der Anlagen der Art <paramref name="anlagenart"/>.</summary>
    public static List<string> GetAnlagen(this IEnumerable<DtoAnlageInfo> anlagen, Anlagenart anlagenart)
        => (anlagen ?? Enumerable.Empty<DtoAnlageInfo>())
            .Where(a => a.Anlagenart == anlagenart)
            .Select(a => a.Anlagennummer)
            .ToList();
}
