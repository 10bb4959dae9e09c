/*
 * Saves a new amount for a maintenance contract after a permission check. It reads only the
 * current amount and increase fields, then attaches a stub entity with the same Id so that saving
 * updates just the columns set here. The old amount is kept in BetragZuvor, and the next increase
 * date moves forward by the interval in months.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Service.Services.Wartungswesen;

/// <summary>
/// Service für die Wartungsverträge
/// </summary>
internal partial class WartungVertragService : IWartungVertragService
{

    public async Task SaveVertragerhoehungBetragAsync(int vertragId, decimal betrag)
    {
        _logger.LogTrace("{Method} ({vertragId}, {betrag})", nameof(SaveVertragerhoehungBetragAsync), vertragId, betrag);

        await _rechtService.EnsureZugriffAsync(Recht.Wartung_Allgemein, RechtLevel.Ändern20);

        try
        {
            // The projection reads only the fields needed here, so no tracked entity with this Id
            // exists yet when the stub is attached.
            var vertrag = await _ctx.WartungVertraege.Where( a => a.Id == vertragId ).Select( v => new {
                v.Id,
                v.Betrag,
                v.IntervalErhoehung,
                v.NaechstePreisErhoehung
            } ).FirstOrDefaultAsync();

            if ( vertrag != null )
            {
                var vert = new WartungVertraege() { Id = vertrag.Id };
                // Attach must come before the assignments: the entity is tracked as unchanged, so
                // only properties set afterwards are written.
                _ctx.Attach( vert );

                vert.BetragZuvor = vertrag.Betrag;
                vert.LetztePreisAenderung = DateTime.Now;
                vert.GeaendertDatum = DateTime.Now;
                vert.GeaendertUser = _benutzerContext.Anmeldekuerzel;
                vert.Betrag = betrag;


                if ( vertrag.IntervalErhoehung.HasValue )
                {
                    // An interval of 12 shifts the date by one year. If either value is null, the
                    // date is left unchanged.
                    if ( vertrag.NaechstePreisErhoehung.HasValue )
                        vert.NaechstePreisErhoehung = vertrag.NaechstePreisErhoehung?.AddMonths( vertrag.IntervalErhoehung.Value );
                }

                await _ctx.SaveChangesAsync();
            }
            else
            {
                // This is not a DbUpdateException, so the catch below lets it pass through
                // unchanged.
                throw new AlvedorDataException($"Vertrag mit der VertragId {vertragId} konnte nicht gefunden werden.");
            }
        }
        catch ( DbUpdateException ex )
        {
            throw new AlvedorInvalidOperationException($"Vertrag mit der VertragId {vertragId} konnte nicht gespeichert werden.", ex);
        }

    }
}
