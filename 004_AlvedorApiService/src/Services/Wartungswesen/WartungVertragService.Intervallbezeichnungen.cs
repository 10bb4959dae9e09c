/*
 * Fills in interval descriptions on contract print positions using two database queries: one finds
 * the intervals linked to each position key, the other reads those intervals' info text. Each
 * matching position gets one description appended per linked interval. The passed list is changed
 * in place, and nothing is returned or saved.
 */
using AutoMapper;
using Azure.Storage.Blobs.Models;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen.VertragDruck;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Wartungswesen
{
    internal partial class WartungVertragService : IWartungVertragService
    {
        public async Task PatchIntervallbezeichnungenAsync(IList<DtoVertragDruckInfoPosition> vertragPositionen)
        {
            _logger.LogTrace("{Method} ({vertragPositionen})", nameof(PatchIntervallbezeichnungenAsync), vertragPositionen);

            // An empty list skips both queries.
            if (vertragPositionen.Any())
            {
                var posKeys = vertragPositionen.Select(i => i.PosKey).ToList();

                // A key linked to several intervals yields several rows, so a position can receive
                // several descriptions.
                var query = _ctx.WartungIntervallVertragsPositionen.Where(r => posKeys.Contains(r.Poskey)).Select(p => new { p.Poskey, p.IntervallId });
                var intervalle = await query.ToListAsync();

                var intervallIds = intervalle.Select(i => i.IntervallId).ToList();

                var intervallQuery = _ctx.WartungIntervalle.Where(i => intervallIds.Contains(i.Id)).Select(p => new { p.Id, Bezeichnung = p.Infotext });
                var bezeichnungen = await intervallQuery.ToListAsync();

                foreach (var intervall in intervalle)
                {
                    // If the input holds the same key more than once, each of those positions
                    // receives the description.
                    foreach (var p in vertragPositionen.Where(v => v.PosKey == intervall.Poskey))
                    {
                        // First throws when a linked interval id has no matching interval row.
                        var bezeichnung = bezeichnungen.First(b => b.Id == intervall.IntervallId).Bezeichnung;
                        p.IntervallBezeichnungen.Add(bezeichnung);
                    }
                }
            }
        }
    }
}
