/*
 * Parses one general master-data text into option items; GetProjectFile logs and returns its
 * argument unchanged.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

internal class MobilerMonteurDruckEinstellungService : IMobilerMonteurDruckEinstellungService
{
    private readonly ILogger<MobilerMonteurDruckEinstellungService> _logger;
    private readonly IGrunddatenService _grunddatenService;

    public MobilerMonteurDruckEinstellungService(
        ILogger<MobilerMonteurDruckEinstellungService> logger,
        IGrunddatenService grunddatenService)
    {
        _logger = logger;
        _grunddatenService = grunddatenService;
    }

    public async Task<IEnumerable<DtoOptionItem<string?>>> LoadMontageberichtDruckformulareAsync()
    {
        _logger.LogTrace("{Method}()", nameof(LoadMontageberichtDruckformulareAsync));
        // Only the first entry for this key counts; if there is none, or its content is empty, the
        // result is an empty list.
        var grunddaten = (await _grunddatenService.LoadAllgemeinAsync("MM2Maj")).FirstOrDefault();
        if (grunddaten == null || string.IsNullOrEmpty(grunddaten.GrdInhalt))
            return Array.Empty<DtoOptionItem<string?>>();

        // Splitting on ";;" and dropping empty pieces turns "A;/B;;C;/D;;" into "A;/B" and "C;/D";
        // this runs lazily when the caller enumerates.
        return grunddaten.GrdInhalt.Split(";;").Where(s => !string.IsNullOrEmpty(s)).Select(s =>
        {
            var parts = s.Split(";/");
            // The two parts go in reversed, so "A;/B" becomes DtoOptionItem("B", "A").
            return new DtoOptionItem<string?>(parts[1], parts[0]);
        });
    }

    public string? GetProjectFile(string? formularname)
    {
        _logger.LogTrace("{Method} ({formularname}", nameof(GetProjectFile), formularname);
        // Null passes through as null.
        return formularname;
    }
}
