/*
 * Decides whether a candidate procedure number is still unused for a given procedure kind. The
 * single method first looks for that number in the table belonging to the kind, unless the skip
 * flag is set, and returns false on a hit. Every path then reaches the shared checks under
 * default: maintenance invoices and offers, then archive headers of maintenance procedures. The
 * result is true only when none of these queries finds the number. Nothing is written, so the
 * method only reads through the injected context.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Nummernkreis;

internal class NummernkreisValidatorService : INummernkreisValidatorService
{
    /// <summary>
    /// Invoice kinds that count as conflicts in the shared check; invoices with any other RechArt
    /// never block a number.
    /// </summary>
    private const string WartungsRechnungsArtVertrag = "V";
    private const string WartungsRechnungsArtAuftrag = "W";
    private readonly ILogger<NummernkreisValidatorService> _logger;
    private readonly IAlvedorContext _ctx;

    public NummernkreisValidatorService(ILogger<NummernkreisValidatorService> logger, IAlvedorContext ctx)
    {
        _logger = logger;
        _ctx = ctx;
    }

    /// <inheritdoc />
    public async Task<bool> ValidateVorgangsNummerAsync(VorgangsArt vorgangsart, string vorgangsNummer, bool skipTestAufVorgang = false)
    {
        _logger.LogTrace("{Method} ({vorgangsart}, {vorgangsNummer}, {skipTestAufVorgang})",
            nameof(ValidateVorgangsNummerAsync), vorgangsart, vorgangsNummer, skipTestAufVorgang);

        switch (vorgangsart)
        {
            case VorgangsArt.Wartungsvertrag:
            {
                // The skip flag drops only the kind-specific table lookup; the shared invoice,
                // offer and archive checks still run, so the number can still be rejected.
                if (skipTestAufVorgang)
                {
                    goto default;
                }
                // Projecting just the number and taking FirstOrDefaultAsync turns the query into
                // an existence test: a non-null value means at least one row already uses the
                // number.
                var hasWartungsvertrag = await _ctx.WartVertraege.Where(a => a.Nummer == vorgangsNummer).Select(a => a.Nummer).FirstOrDefaultAsync();
                if (hasWartungsvertrag != null)
                {
                    return false;
                }
                goto default;
            } 
            case VorgangsArt.Wartungsgruppenanlage:
            {
                if (skipTestAufVorgang)
                {
                    goto default;
                }
                var hasWartungsgruppenanlage = await _ctx.WartungGruppenanlagen.Where(a => a.AnlagenNr == vorgangsNummer).Select(a => a.AnlagenNr).FirstOrDefaultAsync();
                if (hasWartungsgruppenanlage != null)
                {
                    return false;
                }
                goto default;
            }
            case VorgangsArt.Wartungsrahmenanlage:
            {
                if (skipTestAufVorgang)
                {
                    goto default;
                }
                var hasWartungsrahmenanlage = await _ctx.WartungRahmenanlagen.Where(a => a.AnlagenNr == vorgangsNummer).Select(a => a.AnlagenNr).FirstOrDefaultAsync();
                if (hasWartungsrahmenanlage != null)
                {
                    return false;
                }
                goto default;
            }
            case VorgangsArt.Wartungsanlage:
            {
                if (skipTestAufVorgang)
                {
                    goto default;
                }
                var hasWartungsanlage = await _ctx.WartungAnlagen.Where(a => a.AnlagenNr == vorgangsNummer).Select(a => a.AnlagenNr).FirstOrDefaultAsync();
                if (hasWartungsanlage != null)
                {
                    return false;
                }
                goto default;
            }
            case VorgangsArt.WartungsauftragWwNeu:
            {
                if (skipTestAufVorgang)
                {
                    goto default;
                }
                var hasWartungsrahmenanlage = await _ctx.RegieBase.Where(a => a.ProjNr == vorgangsNummer).Select(a => a.ProjNr).FirstOrDefaultAsync();
                if (hasWartungsrahmenanlage != null)
                {
                    return false;
                }
                goto default;
            }

            case VorgangsArt.Montageauftrag:
            {
                if (skipTestAufVorgang)
                {
                    goto default;
                }
                var hasMontageauftrag = await _ctx.MontJourn.Where(a => a.Montageauftragsnummer == vorgangsNummer).Select(a => a.Montageauftragsnummer).FirstOrDefaultAsync();
                if (hasMontageauftrag != null)
                {
                    return false;
                }
                goto default;
            }

            case VorgangsArt.Bestellung:
            {
                if (skipTestAufVorgang)
                {
                    goto default;
                }
                var hasBestellung = await _ctx.Bestellung.Where(a => a.BestellNr == vorgangsNummer).Select(a => a.BestellNr).FirstOrDefaultAsync();
                if (hasBestellung != null)
                {
                    return false;
                }
                goto default;
            }

            // Reached both by kinds without their own case and by the goto from every case that
            // found no conflict, so every kind is checked against these shared sources.
            default:
            {
                // Two single-column queries are combined with Union and the first value taken. For
                // example, if "4711" exists as an invoice with RechArt "W", the result is "4711"
                // and the method returns false; with any other RechArt that invoice is ignored. A
                // wartung offer with ProjektNr "4711" would block the number the same way.
                var hasRechnung = await _ctx.Rechnung.Where(a => a.ProjNr == vorgangsNummer)
                    .Where(r => r.RechArt == WartungsRechnungsArtAuftrag || r.RechArt == WartungsRechnungsArtVertrag)
                    .Select(a => a.ProjNr)
                    .Union(_ctx.Angebot.Where(a => a.ProjektNr == vorgangsNummer)
                        .Where(r => r.AngArt == Model.Values.HauptvorgangArt.Wartung)
                        .Select(a => a.ProjektNr))
                    .FirstOrDefaultAsync();

                if (hasRechnung != null)
                {
                    return false;
                }

                // Runs only after invoices and offers found nothing. It restricts archive headers
                // to three maintenance reference kinds, so archive entries of other kinds with the
                // same number do not block it.
                var hasArchivVorgang = await _ctx.ArchivHeader
                    .Where(a => a.HVorgangsNr == vorgangsNummer)
                    // Archiv-Einträge zu Vorgängen des Wartungswesens (Anlage, Auftrag, Vertrag)
                    .Where(r => r.HVorgangsArt == Bezugsart.Wartungsanlage || r.HVorgangsArt == Bezugsart.Wartungsauftrag || r.HVorgangsArt == Bezugsart.Wartungsvertrag)
                    .Select(a => a.HVorgangsNr)
                    .FirstOrDefaultAsync();

                // A null here means no source matched, so the number is free. For example, a new
                // number with no table row, invoice, offer or archive header yields true.
                return hasArchivVorgang == null;
            }
        }
    }
}
