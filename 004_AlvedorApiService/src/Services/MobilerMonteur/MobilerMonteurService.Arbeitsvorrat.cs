using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Enums;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurService : IMobilerMonteurService
    {
        private Task<List<DtoMobilerMonteurAuftragInfo>> LoadAuftragInfosOhneEinsaetzeAsync(DtoMobilerMonteurArbeitsvorratFilter filter)
        {
            _logger.LogTrace("{Method} ({filter})", nameof(LoadAuftragInfosOhneEinsaetzeAsync), filter);
            var mapper = CreateMapper<DtoMobilerMonteurAuftragInfo>();

            var montagenFreigegeben = filter.MonteurFilter == null ? 
                _ctx.MontJourn.WhereStatusFreigegeben() : 
                _ctx.MontJourn.WhereStatusFreigegeben().WhereTermineMitPersonalNummer(filter.MonteurFilter.PersonalNr);

            var montagenFilterTermin = montagenFreigegeben;
            if (filter.TerminFilter != null)
            {
                if (!filter.TerminFilter.TerminVorhanden)
                {
                    montagenFilterTermin = montagenFilterTermin.Where(m => (m.MontStrgTermin.TerminVon == null || m.MontStrgTermin.TerminVon < TerminMinDate.Date) && (m.TerminBis == null || m.TerminBis < TerminMinDate.Date));
                }
                else
                {
                    if (filter.TerminFilter.TerminVon != null && filter.TerminFilter.TerminBis == null)
                    {
                        var datumVon = filter.TerminFilter.TerminVon.Value.Date;
                        montagenFilterTermin = montagenFilterTermin.Where(m => (m.MontStrgTermin.TerminVon >= datumVon) && (m.MontStrgTermin.TerminVon != null && m.MontStrgTermin.TerminVon >= TerminMinDate.Date));
                    }
                    if (filter.TerminFilter.TerminVon == null && filter.TerminFilter.TerminBis != null)
                    {
                        var datumBis = filter.TerminFilter.TerminBis.Value.AddDays(1).Date;
                        montagenFilterTermin = montagenFilterTermin.Where(m => (m.MontStrgTermin.TerminVon != null && m.MontStrgTermin.TerminVon >= TerminMinDate.Date) && (m.MontStrgTermin.TerminBis < datumBis));
                    }

                    if (filter.TerminFilter.TerminVon != null && filter.TerminFilter.TerminBis != null)
                    {
                        var datumVon = filter.TerminFilter.TerminVon.Value.Date;
                        var datumBis = filter.TerminFilter.TerminBis.Value.AddDays(1).Date;

                        montagenFilterTermin = montagenFilterTermin.Where(m => (m.MontStrgTermin.TerminVon >= datumVon && m.MontStrgTermin.TerminBis < datumBis));
                    }
                }
            }

            Expression<Func<MontJourn, DateTime?>> sortierungTermin = m => m.MontStrgTermin.TerminVon;
            Expression<Func<MontJourn, string>> sortierungText;
            if (filter.FilterSpalte == Enums.MobilerMonteur.ArbeitsvorratFilterSpalte.Plz)
            {
                sortierungText = m => m.Adresse.Ort.PLZ;
            }
            else
            {
                sortierungText = m => m.Montageauftragsnummer;
            }

            IOrderedQueryable<MontJourn> order;
            if (filter.SortierungArt == SortierungArt.Aufsteigend)
            {
                order = filter.FilterSpalte == Enums.MobilerMonteur.ArbeitsvorratFilterSpalte.Termin ? montagenFilterTermin.OrderBy(sortierungTermin) : montagenFilterTermin.OrderBy(sortierungText);
            }
            else
            {
                order = filter.FilterSpalte == Enums.MobilerMonteur.ArbeitsvorratFilterSpalte.Termin ? montagenFilterTermin.OrderByDescending(sortierungTermin) : montagenFilterTermin.OrderByDescending(sortierungText);
            }

            return order.Skip(filter.Offset).Take(filter.Count).ProjectTo<DtoMobilerMonteurAuftragInfo>(mapper).ToListAsync();
        }

#if OTHER_VERSION // andere Version (andere DTO-Felder, kein AuftragEinsatz); gebaut werden LoadAuftragVorratSummeOhneEinsaetzeAsync aus src/Services/MobilerMonteur/MobilerMonteurService.VorratSummeDatei.cs, LoadAuftragInfoHistorienAsync aus src/Services/MobilerMonteur/MobilerMonteurService.Historie.cs, LoadAuftragInfoHistorienAnzahlAsync aus src/Services/MobilerMonteur/MobilerMonteurService.Sync.cs
        private async Task<DtoAuftragvorratSumme> LoadAuftragVorratSummeOhneEinsaetzeAsync(int? personalNummer)
        {
            var montagenFreigegeben = personalNummer == null ? 
                _ctx.MontJourn.WhereStatusFreigegeben() : 
                _ctx.MontJourn.WhereStatusFreigegeben().WhereTermineMitPersonalNummer(personalNummer.Value);

            return new DtoAuftragvorratSumme
            {
                AnzahlMontagenBisHeute = await montagenFreigegeben.Where(m => (m.MontStrgTermin.TerminVon == null || m.MontStrgTermin.TerminVon < TerminMinDate.Date) && (m.TerminBis == null || m.TerminBis < TerminMinDate.Date)).CountAsync(),
                AnzahlMontagenDiesesJahr = await montagenFreigegeben.Where(m => (m.MontStrgTermin.TerminVon != null && m.MontStrgTermin.TerminVon >= TerminMinDate.Date && m.MontStrgTermin.TerminVon >= new DateTime(DateTime.Now.Year, 1, 1) && m.MontStrgTermin.TerminVon <= new DateTime(DateTime.Now.Year, 12, 31)) || (m.MontStrgTermin.TerminBis != null && m.MontStrgTermin.TerminBis >= new DateTime(DateTime.Now.Year, 1, 1) && m.MontStrgTermin.TerminBis <= new DateTime(DateTime.Now.Year, 12, 31))).CountAsync(),
                AnzahlMontagenNaechstesJahr = await montagenFreigegeben.Where(m => (m.MontStrgTermin.TerminVon != null && m.MontStrgTermin.TerminVon >= TerminMinDate.Date ? m.MontStrgTermin.TerminVon : m.MontStrgTermin.TerminBis).Value.Year == DateTime.Now.Year + 1).CountAsync(),
                AnzahlMontagenInDaueranzeige = await montagenFreigegeben.Where(m => m.MontStrgTermin.TerminVon != null && m.MontStrgTermin.TerminVon >= TerminMinDate.Date && m.MontStrgTermin.TerminBis == null).CountAsync()
            };
        }

        private async Task<List<DtoMobilerMonteurAuftragHistorieInfo>> LoadAuftragInfoHistorienAsync(Expression<Func<MontJourn, bool>> filter)
        {
            var montagenGefiltert = _ctx.MontJourn.Where(filter);
            var montagen = _ctx.AuftragEinsatz.OrderByDescending(m => m.DatumTerminBis).Where(m => montagenGefiltert.Any(j => j.Uid == m.UidMontageauftragsjournal)).Take(500).ToList();

            var montagenHistorien = montagen.Select(m => new DtoMobilerMonteurAuftragHistorieInfo
            {
                UidAuftragEinsatz = m.Uid,
                Datum = m.DatumTerminBis?.ToString("dd.MM.yy") +" "+ m.TerminBis?.ToString("HH:mm"),
                Einsatzdauer = (int?)m?.Istdauer,
                UidMontageAuftragsJournal = m.UidMontageauftragsjournal
            }).ToList();
            return montagenHistorien;
        }

        private async Task<DtoMobilerMonteurAuftragHistorieInfoAnzahl> LoadAuftragInfoHistorienAnzahlAsync(Expression<Func<MontJourn, bool>> filter)
        {
            var montagen = _ctx.MontJourn.Where(filter).ToList();

            return new DtoMobilerMonteurAuftragHistorieInfoAnzahl
            {
                Anzahl = montagen.Count
            };
        }
#endif

        private IConfigurationProvider CreateMapper<T>(params Action<IMapperConfigurationExpression>[] zusaetzlicheMappings) where T : DtoMobilerMonteurAuftragInfo
        {
            // Das Mapping MontJourn -> T steht in ConfigureAutoMapper<T> (src/Services/MobilerMonteur/MobilerMonteurService.Mapping.cs)
            return ConfigureAutoMapper<T>(zusaetzlicheMappings).ConfigurationProvider;
        }

#if OTHER_VERSION // andere Version (DtoLetzterEinsatz ohne Storno-Felder, kein AuftragEinsatz); gebaut wird PatchLetzterEinsatzAsync aus src/Services/MobilerMonteur/MobilerMonteurService.LetzterEinsatz.cs
        /// <summary>
        /// Patcht die Property LetzterEinsatz bei den übergebenen Aufträgen
        /// </summary>
        private async Task PatchLetzterEinsatzAsync(IEnumerable<DtoMobilerMonteurAuftragInfo> auftraege)
        {
            if (auftraege.Any() == false) return;
            var uids = auftraege.Select(a => a.UidEinsatz);
            var einsaetze = await _ctx.AuftragEinsatz
                .Where(a => uids.Contains(a.Uid))
                .Select(a => new
                {
                    a.Uid,
                    letzterEinsatz = a.DatumStorno != null ? new DtoLetzterEinsatz
                    {
                        Storniert = a.DatumStorno,
                        StorniertPersNr = a.PersIdStorno,
                        StorniertName = a.PersStorno != null ? a.PersStorno.MitarbName : null
                    } : null
                })
                .Distinct()
                .ToListAsync();
            var einsaetzeMitLetzteme = einsaetze.Where(e => e.letzterEinsatz != null);
            foreach (var einsatz in einsaetzeMitLetzteme)
            {
                var auftrag = auftraege.Single(a => a.UidEinsatz == einsatz.Uid);
                auftrag.LetzterEinsatz = einsatz.letzterEinsatz;
            }
        }
#endif
    }
}
