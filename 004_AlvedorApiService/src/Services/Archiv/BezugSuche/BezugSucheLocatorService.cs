/*
 * Picks the search service responsible for a reference kind and delegates the lookup to it. The
 * abstract base holds the injected services and rejects four reference kinds that this path does
 * not support. The Wwv1 variant routes maintenance book, order and installation references to
 * their specific service classes. The Wwv2 variant routes them to the V2 classes and also splits
 * installations by Anlagenart. Every other kind goes to the first service whose Type list contains
 * it.
 */
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Services.Archiv.BezugSuche.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal abstract class BezugSucheLocatorService : IBezugSucheLocatorService
{
    protected readonly ILogger<BezugSucheLocatorService> Logger;
    /// <summary>
    /// All registered search services; the subclasses choose one from this sequence on each call.
    /// </summary>
    protected readonly IEnumerable<IBezugSucheService> Services;
    public abstract Task<DtoArchivBezug?> GetBezugAsync(Bezugsart bezugsart, string bezug, Anlagenart anlagenart = Anlagenart.Einzelanlage);

    protected BezugSucheLocatorService(ILogger<BezugSucheLocatorService> logger, IEnumerable<IBezugSucheService> services)
    {
        Logger = logger;
        Services = services;
    }

    /// <summary>
    /// Throws AlvedorClientConfigurationException for Aumassposition, Lieferschein,
    /// Leistungsverzeichnis and Leistungsverzeichnisanlage. Any other kind returns without effect.
    /// </summary>
    public void ValidateBezugArt(Bezugsart bezugsart)
    {
        switch (bezugsart)
        {
            case Bezugsart.Aumassposition:
                throw new AlvedorClientConfigurationException("Die Zuordnung zu einer Aumassposition wird auf diesem Weg nicht unterstützt.");
            case Bezugsart.Lieferschein:
                throw new AlvedorClientConfigurationException("Die Zuordnung zu einem Lieferschein wird auf diesem Weg nicht unterstützt.");
            case Bezugsart.Leistungsverzeichnis:
                throw new AlvedorClientConfigurationException("Die Zuordnung zu einem Leistungsverzeichnis wird auf diesem Weg nicht unterstützt.");
            case Bezugsart.Leistungsverzeichnisanlage:
                throw new AlvedorClientConfigurationException("Die Zuordnung zu einer Anlage zu einem Leistungsverzeichnis wird auf diesem Weg nicht unterstützt.");
        }
    }
}

internal class BezugSucheLocatorServiceWwv1(ILogger<BezugSucheLocatorService> logger, IEnumerable<IBezugSucheService> services) : BezugSucheLocatorService(logger, services)
{
    public override Task<DtoArchivBezug?> GetBezugAsync(Bezugsart bezugsart, string bezug, Anlagenart anlagenart = Anlagenart.Einzelanlage)
    {
        Logger.LogTrace("{Method} ({bezugsart}, {bezug})", nameof(GetBezugAsync), bezugsart, bezug);
        var service = ErmittleZustaendigerService(bezugsart);

        return service.GetBezugAsync(bezugsart, bezug, anlagenart);
    }

    /// <summary>
    /// Validation runs first, so an unsupported kind throws the configuration exception rather than
    /// the not-defined argument exception.
    /// </summary>
    protected IBezugSucheService ErmittleZustaendigerService(Bezugsart bezugsart)
    {
        Logger.LogTrace("{Method} ({bezugsart})", nameof(ErmittleZustaendigerService), bezugsart);
        ValidateBezugArt(bezugsart);
        // The three named kinds match on the exact runtime type, so a subclass of the named
        // service is not chosen. If no service matches, including the fallback case,
        // AlvedorArgumentException is thrown.
        return bezugsart switch
        {
            Bezugsart.Wartungsbuch => Services.FirstOrDefault(s => s.GetType() == typeof(BezugSucheWartungsvertrag)),
            Bezugsart.Wartungsauftrag => Services.FirstOrDefault(s => s.GetType() == typeof(BezugSucheWartungsauftrag)),
            Bezugsart.Wartungsanlage => Services.FirstOrDefault(s => s.GetType() == typeof(BezugSucheWartungsanlage)),
            _ => Services.FirstOrDefault(s => s.Type.Any(t => t == bezugsart))
        } ?? throw new AlvedorArgumentException($"Such-Bereich \"{bezugsart}\" ist nicht definiert.", nameof(bezugsart));
    }
}

internal class BezugSucheLocatorServiceWwv2(ILogger<BezugSucheLocatorService> logger, IEnumerable<IBezugSucheService> services) : BezugSucheLocatorService(logger, services)
{
    public override async Task<DtoArchivBezug?> GetBezugAsync(Bezugsart bezugsart, string bezug, Anlagenart anlagenart = Anlagenart.Einzelanlage)
    {
        Logger.LogTrace("{Method} ({bezugsart}, {bezug})", nameof(GetBezugAsync), bezugsart, bezug);
        // Every kind other than Wartungsanlage goes through the general lookup, and the caller's
        // Anlagenart is passed on unchanged.
        if (bezugsart != Bezugsart.Wartungsanlage)
        {
            var service = ErmittleZustaendigerService(bezugsart);
            return await service.GetBezugAsync(bezugsart, bezug, anlagenart);
        }

        // Installation references are split by Anlagenart: Einzelanlage goes to
        // BezugSucheWartungsanlageV2, Gruppenanlage to BezugSucheGruppenanlageV2 and Rahmenanlage
        // to BezugSucheRahmenanlageV2. Any other value throws.
        switch (anlagenart)
        {
            case Anlagenart.Einzelanlage:
            {
                return await Services.FirstOrDefault(s => s.GetType() == typeof(BezugSucheWartungsanlageV2)).GetBezugAsync(bezugsart, bezug, anlagenart);
            }
            case Anlagenart.Gruppenanlage:
            {
                // The group and frame installation calls omit anlagenart, so the receiving service
                // gets the default Einzelanlage.
                return await Services.FirstOrDefault(s => s.GetType() == typeof(BezugSucheGruppenanlageV2)).GetBezugAsync(bezugsart, bezug);
            }
            case Anlagenart.Rahmenanlage:
            {
                return await Services.FirstOrDefault(s => s.GetType() == typeof(BezugSucheRahmenanlageV2)).GetBezugAsync(bezugsart, bezug);
            }
            default:
                throw new AlvedorArgumentException("Keine Anlagenart definiert");
        }
    }

    protected IBezugSucheService ErmittleZustaendigerService(Bezugsart bezugsart)
    {
        Logger.LogTrace("{Method} ({bezugsart})", nameof(ErmittleZustaendigerService), bezugsart);
        ValidateBezugArt(bezugsart);
        // This uses the same rules as the Wwv1 lookup, but the three named kinds resolve to the V2
        // service classes.
        return bezugsart switch
        {
            Bezugsart.Wartungsbuch => Services.FirstOrDefault(s => s.GetType() == typeof(BezugSucheWartungsvertragV2)),
            Bezugsart.Wartungsauftrag => Services.FirstOrDefault(s => s.GetType() == typeof(BezugSucheWartungsauftragV2)),
            Bezugsart.Wartungsanlage => Services.FirstOrDefault(s => s.GetType() == typeof(BezugSucheWartungsanlageV2)),
            _ => Services.FirstOrDefault(s => s.Type.Any(t => t == bezugsart))
        } ?? throw new AlvedorArgumentException($"Such-Bereich \"{bezugsart}\" ist nicht definiert.", nameof(bezugsart));
    }
}
