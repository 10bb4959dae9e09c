using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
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
        public async Task<IEnumerable<DtoMobilerMonteurAuftragSyncInfo>> LoadAuftragInfoForSyncAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadAuftragInfoForSyncAsync));

            IConfigurationProvider mapperConfiguration = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<Model.Entities.Montageauftragsjournal.MontJourn, DtoMobilerMonteurAuftragSyncInfo>()
                    .ForMember(d => d.MontageauftragNummer, opt => opt.MapFrom(e => e.Montageauftragsnummer))
                    .ForMember(d => d.Betreff, opt => opt.MapFrom(e => e.Betreff))
                    .ForMember(d => d.MontageauftragId, opt => opt.MapFrom(e => e.MontJournId))
                    .ForMember(d => d.LetzteAenderung, opt => opt.MapFrom(e => e.EditDate ?? e.CreateDate));
            });

            return await _ctx.MontJourn.Where(m => m.Status == Status.Abgearbeitet && m.Hauptmonteur == _benutzerContext.Personalnummer).ProjectTo<DtoMobilerMonteurAuftragSyncInfo>(mapperConfiguration).ToListAsync();
        }

        public async Task<DtoMobilerMonteurAuftragHistorieInfoAnzahl> LoadAuftragInfoHistorienAnzahlAsync(Expression<Func<Model.Entities.Montageauftragsjournal.MontJourn, bool>> filter)
        {
            _logger.LogTrace("{Method} ({filter})", nameof(LoadAuftragInfoHistorienAnzahlAsync), filter);

            DtoMobilerMonteurAuftragHistorieInfoAnzahl anzahl = new DtoMobilerMonteurAuftragHistorieInfoAnzahl();
            anzahl.AnzahlLetzteZweiWochen = await _ctx.MontJourn.Where(m => m.MontageauftragsArt == null || m.MontageauftragsArt == Auftragsart.Angebot).Where(filter).WhereTermineVergangenheit(DateTime.Now.AddDays(-14)).CountAsync();
            anzahl.AnzahlLetzteZweiMonate = await _ctx.MontJourn.Where(m => m.MontageauftragsArt == null || m.MontageauftragsArt == Auftragsart.Angebot).Where(filter).WhereTermineVergangenheit(DateTime.Now.AddMonths(-2)).CountAsync();
            anzahl.AnzahlGesamt = await _ctx.MontJourn.Where(m => m.MontageauftragsArt == null || m.MontageauftragsArt == Auftragsart.Angebot).Where(filter).CountAsync();

            return anzahl;
        }

#if OTHER_VERSION // andere Version: passt nicht zu DtoMobilerMonteurAuftragHistorieInfo (BenuArt, MontJournFile), kein Aufrufer
        public async Task<List<DtoMobilerMonteurAuftragHistorieInfo>> LoadAuftragInfoHistorienUebersichtAsync(Expression<Func<Model.Entities.Montageauftragsjournal.MontJourn, bool>> filter)
        {
            _logger.LogTrace("{Method} ({filter})", nameof(LoadAuftragInfoHistorienUebersichtAsync), filter);

            List<DtoMobilerMonteurAuftragHistorieInfo> auftraegeWithFiles = new List<DtoMobilerMonteurAuftragHistorieInfo>();
            var auftraege = await _ctx.MontJourn.Where(m => m.MontageauftragsArt != null && m.MontageauftragsArt != Auftragsart.Angebot).WhereTermineVergangenheit(DateTime.Now.AddMonths(-2)).Where(filter).Select(m => new DtoMobilerMonteurAuftragHistorieInfo
            {
                BenuArt = m.MontageauftragsArt.GetValueOrDefault(Auftragsart.KeinWartungsauftrag),
                AuftragNummer = m.Montageauftragsnummer,
                Betreff = m.Betreff,
                Datum = m.WvDatum,
                MontageauftragFilesInfo = _ctx.MontJournFile.Where(jf => jf.MontJournId == m.MontJournId).Select(jf => new DtoMontageauftragFile
                {
                    FileCategory = jf.FileCategory,
                    FileName = jf.Filename,
                    FileType = jf.FileType,
                    VirtualPathAdmin = jf.VirtualPathAdmin
                }).ToList()
            }).OrderByDescending(a => a.Datum).ToListAsync();

            foreach (var auftrag in auftraege)
            {
                if (auftrag.BenuArt == Auftragsart.KeinWartungsauftrag || auftrag.BenuArt == 0)
                {
                    continue;
                }

                auftraegeWithFiles.Add(auftrag);
            }

            return auftraegeWithFiles;
        }
#endif
    }
}
