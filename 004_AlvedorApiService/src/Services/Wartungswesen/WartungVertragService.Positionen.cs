/*
 * Loads the positions of contract-originated maintenance orders for a batch of contract print
 * infos and attaches each one to its info. A mapping configuration built on each call turns the
 * stored order positions into print DTOs. It decodes the single-letter codes into a position
 * marker and a position kind, and takes the contract id from the owning order's HerkunftId. The
 * loaded list goes through PatchIntervallbezeichnungenAsync before it is handed out to the infos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen.VertragDruck;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen
{
    internal partial class WartungVertragService : IWartungVertragService
    {
        /// <summary>
        /// Changes the passed infos in place and returns nothing; each info's Positionen collection
        /// must already exist.
        /// </summary>
        public async Task PatchPositionenAsync(IList<DtoVertragDruckInfo> alleInfos)
        {
            _logger.LogTrace("{Method} ({alleInfos})", nameof(PatchPositionenAsync), alleInfos);

            // Used as an IN filter in the query; duplicate ids are harmless, and an empty list
            // loads no positions.
            var vertragIds = alleInfos.Select(i => i.VertragId).ToList();

            // Positionen des Regieauftrags

            var config = _mapperConfigurationFactory.Create(cfg => cfg
                .CreateMap<RegiePos, DtoVertragDruckInfoPosition>()
                .ForMember(d => d.PositionKennzeichen,
                    opt => opt.MapFrom(r => string.IsNullOrEmpty(r.PosSaSZ)
                        ? PosPositionKennzeichen.Unbekannt
                        : r.PosSaSZ.ToUpper() == "U"
                            ? PosPositionKennzeichen.ArbeitMaterialFrei //"1-Grün"
                            : r.PosSaSZ.ToUpper() == "D"
                                ? PosPositionKennzeichen.MaterialFrei //"5-Weiß"
                                : r.PosSaSZ.ToUpper() == "E"
                                    ? PosPositionKennzeichen.ZusatzleistungeInArbeitEnthalten //"2-Blau"
                                    : r.PosSaSZ.ToUpper() == "A" &&
                                      string.IsNullOrEmpty(r.PosZsKZ)
                                        ? PosPositionKennzeichen.Zusatzleistung
                                        : r.PosSaSZ.ToUpper() == "A" &&
                                          r.PosZsKZ.ToUpper() == "G"
                                            ? PosPositionKennzeichen.
                                                ZusatzleistungOhneMaterialFrei //"4-Ohne Mat."
                                            : r.PosSaSZ.ToUpper() == "A" &&
                                              r.PosZsKZ.ToUpper() == "B"
                                                ? PosPositionKennzeichen.
                                                    ZusatzleistungNurMaterialFrei //"3-Mat. Frei"
                                                : r.PosSaSZ.ToUpper() == "A" &&
                                                  r.PosZsKZ.ToUpper() == "K"
                                                    ? PosPositionKennzeichen.
                                                        ZusatzleistungMitMaterialFrei //"6-Frei"
                                                    : PosPositionKennzeichen.Unbekannt))
                .ForMember(d => d.PositionsArt, opt => opt.MapFrom(r =>
                    r.PosSaKZ.ToUpper() == "T"
                        ? Positionsart.Textposition
                        : r.PosSaKZ.ToUpper() == "B"
                            ? Positionsart.Bedarfsposition
                            : r.PosSaKZ.ToUpper() == "Z"
                                ? Positionsart.Zwischentitel
                                : Positionsart.Normal))
                .ForMember(d => d.ArtikelNr, opt => opt.MapFrom(r => r.PosArtNr))
                .ForMember(d => d.VertragId,
                    opt => opt.MapFrom(r => ((RegieWartung)r.Regieauftrag).HerkunftId))
                .ForMember(d => d.Einheit, opt => opt.MapFrom(r => r.PosEinh))
                .ForMember(d => d.Einzelpreis, opt => opt.MapFrom(r => r.PosEP))
                .ForMember(d => d.Langtext, opt => opt.MapFrom(r => r.PosLText))
                .ForMember(d => d.Menge, opt => opt.MapFrom(r => r.PosMenge))
                .ForMember(d => d.Nummer, opt => opt.MapFrom(r => r.PosNr))
                .ForMember(d => d.Titel, opt => opt.MapFrom(r => r.PosTitel))
                .ForMember(d => d.Text, opt => opt.MapFrom(r => r.PosText1))
                .ForMember(d => d.TextpositionDrucken, opt => opt.MapFrom(r => r.PosTexKZ))
            );

            // Keeps only orders whose Herkunft is Vertrag, and from them only positions whose
            // PosSaKZ is P, B or T and whose PosSaSZ is not D. ProjectTo builds the DTO mapping
            // into the query, so the code decoding happens in the database query rather than on
            // loaded entities.
            var query = _ctx.RegieWartung
                .Include(r => r.Positionen)
                .Where(r => r.Herkunft == Herkunft.Vertrag && vertragIds.Contains(r.HerkunftId))
                .SelectMany(r => r.Positionen)
                .Where(p => p.PosSaKZ == "P" || p.PosSaKZ == "B" || p.PosSaKZ == "T")
                .Where(p => p.PosSaSZ != "D")
                .OrderBy(p => p.PosKey)
                .ProjectTo<DtoVertragDruckInfoPosition>(config);

            // The PosKey ordering survives into each info's list, because the loop below appends
            // in this order.
            var posList = await query.ToListAsync();

            // Runs on the whole loaded list before the positions are spread over the infos, so
            // every info receives already patched positions.
            await PatchIntervallbezeichnungenAsync(posList).ConfigureAwait(false);

            foreach (var position in posList)
            {
                // First throws if no info has this VertragId. If several infos share one
                // VertragId, only the first of them receives the positions.
                DtoVertragDruckInfo info = alleInfos.First(l => l.VertragId == position.VertragId);
                // Only Bedarfsposition entries are changed. For example, a B position with
                // PosMenge 0 is given Menge 1, while a Normal position with Menge 0 keeps 0.
                if (position.PositionsArt is Positionsart.Bedarfsposition && position.Menge == 0)
                {
                    position.Menge = 1;
                }

                // Appends to whatever positions the info already holds. Calling the method twice
                // for the same infos adds every position again.
                info.Positionen.Add(position);
            }
        }
    }
}
