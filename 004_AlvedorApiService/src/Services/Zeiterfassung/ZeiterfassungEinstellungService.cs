/*
 * Loads the time-recording settings stored as JSON in the current client's base data entry under a
 * fixed key. LoadEinstellungenAsync always returns a result. A missing entry gives id 0 with
 * default settings, and unreadable or null JSON gives default settings with the stored entry's id.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services.Zeiterfassung;

internal class ZeiterfassungEinstellungService : IZeiterfassungEinstellungService
{
    private readonly ILogger<ZeiterfassungEinstellungService> _logger;
    private readonly IGrunddatenService _grunddatenService;
    private readonly IBenutzerContext _benutzerContext;

    /// <summary>
    /// Key of the base data record; DefaultGrunddatenId marks a result that has no stored record
    /// behind it.
    /// </summary>
    private const string SettingsKey = "bnZeitSet";
    private const int DefaultGrunddatenId = 0;
    
    public ZeiterfassungEinstellungService(ILogger<ZeiterfassungEinstellungService> logger, IGrunddatenService grunddatenService, IBenutzerContext benutzerContext)
    {
        _logger = logger;
        _grunddatenService = grunddatenService;
        _benutzerContext = benutzerContext;
    }

    public async Task<DtoGrunddatenTransfer<DtoEinstellungen>> LoadEinstellungenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadEinstellungenAsync));

        var dto = await _grunddatenService.LoadMandantenBezogenAsync(SettingsKey, _benutzerContext.Mandant);

        if (dto is null)
        {
            return new DtoGrunddatenTransfer<DtoEinstellungen>
            {
                Id = DefaultGrunddatenId,
                Grunddaten = new DtoEinstellungen()
            };
        }

        // Deserialization errors are caught without logging, and the ?? below also covers JSON
        // that deserializes to null, such as the text null.
        DtoEinstellungen? einstellungen;
        try
        {
            einstellungen = JsonConvert.DeserializeObject<DtoEinstellungen>(dto.GrdInhalt);
        }
        catch
        {
            einstellungen = new DtoEinstellungen();
        }

        return new DtoGrunddatenTransfer<DtoEinstellungen>
        {
            Id = dto.Id,
            Grunddaten = einstellungen ?? new DtoEinstellungen()
        };
    }
}
