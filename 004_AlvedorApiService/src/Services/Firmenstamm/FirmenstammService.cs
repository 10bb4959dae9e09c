/*
 * Assembles data about the current user and the own company. The user's address number is read
 * from the login record that matches the current login code, and its details come from the address
 * service. The company data comes from the "GLOBAL_FIRMA" general setting, a semicolon-separated
 * value. Its fields hold, in order, the address number, the logo file path, the tax number and the
 * VAT ID.
 */
using System.Drawing;
using Alvedor.Api.Service.Dto.Druck;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Firmenstamm.Contracts;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Firmenstamm;

internal class FirmenstammService : IFirmenstammService
{
    
    #region Felder + Konstruktor

    private readonly Microsoft.Extensions.Logging.ILogger<FirmenstammService> _logger;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IAlvedorContext _ctx;
    private readonly IAdresseService _adresseService;
    private readonly IGrunddatenService _grunddatenService;

    public FirmenstammService(Microsoft.Extensions.Logging.ILogger<FirmenstammService> logger, IBenutzerContext benutzerContext, IAlvedorContext ctx, IAdresseService adresseService, IGrunddatenService grunddatenService) {
        _logger = logger;
        _benutzerContext = benutzerContext;
        _ctx = ctx;
        _adresseService = adresseService;
        _grunddatenService = grunddatenService;
    }

    #endregion

    #region IFirmenstammService

    public async Task<DtoEigenerBenutzer> LoadEigenerBenutzerAsync() {
        _logger.LogTrace("{Method} ()", nameof(LoadEigenerBenutzerAsync));

        DtoEigenerBenutzer eigenerBenutzer = new() {
            Anmeldekuerzel = _benutzerContext.Anmeldekuerzel,
            BenutzerAdresse = new Dto.Adressen.DtoAdresseDetails()
        };
            
        // Picks the first login record with the current login code. If none is found or its
        // address number is empty, the blank address set above is returned unchanged.
        var adrBenutzer = await _ctx.LogBenutzer.Where(b => b.Anmeldekuerzel == _benutzerContext.Anmeldekuerzel)
                                                .Select(b => b.AdrNrGes)
                                                .FirstOrDefaultAsync();
        if (!string.IsNullOrEmpty(adrBenutzer)) {
            eigenerBenutzer.BenutzerAdresse = await _adresseService.LoadAdressDetailsAsync(adrBenutzer);
        }

        return eigenerBenutzer;
    } 

    public async Task<DtoEigeneFirma> LoadEigeneFirmaAsync() {
        _logger.LogTrace("{Method} ()", nameof(LoadEigeneFirmaAsync));

        var grunddaten = (await _grunddatenService.LoadAllgemeinAsync(["GLOBAL_FIRMA"])).FirstOrDefault();
        // The semicolon check means Split yields at least indices 0 and 1. For example,
        // "A1;logo.png" gives address A1 and the logo path, while both tax fields fall back to
        // empty strings because indices 2 and 3 are missing.
        if (grunddaten is null || string.IsNullOrEmpty(grunddaten.GrdInhalt) || !grunddaten.GrdInhalt.Contains(';')) {
            // kein Wert vorhanden
            return new DtoEigeneFirma();
        }

        DtoEigeneFirma eigeneFirma = new() {
            Firmenadresse = new Dto.Adressen.DtoAdresseDetails(),
            UmsatzsteuerNummer = grunddaten.GrdInhalt.Split(';').ElementAtOrDefault(2) ?? string.Empty,
            UmsatzsteuerIdNummer = grunddaten.GrdInhalt.Split(';').ElementAtOrDefault(3) ?? string.Empty
        };
        
        // Firmenadresse
        var adrNrGesFirma = grunddaten.GrdInhalt.Split(';')[0];
        if (!string.IsNullOrEmpty(adrNrGesFirma)) {
            eigeneFirma.Firmenadresse = await _adresseService.LoadAdressDetailsAsync(adrNrGesFirma);
        }

        // Logodatei laden
        var logofile = grunddaten.GrdInhalt.Split(';')[1];
        // A missing or empty path leaves Logo unset rather than letting Image.FromFile throw for a
        // nonexistent file.
        if (!string.IsNullOrEmpty(logofile)) {
            if (File.Exists(path: logofile)) {
                eigeneFirma.Logo = Image.FromFile(logofile);
            }
        }

        return eigeneFirma;
    }

    #endregion
    
}
