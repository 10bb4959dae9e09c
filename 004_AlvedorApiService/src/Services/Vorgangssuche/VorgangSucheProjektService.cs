/*
 * Searches and loads projects (Projekt entities) and returns them as
 * DtoVorgangSucheErgebnisProjekt rows. The class fills in the hooks of VorgangSucheBase: a
 * free-text filter, extra mapping members chosen by Bezugsziel, a query builder driven by a
 * DtoVorgangSucheProjekt, and a sort key. LoadAsync fetches known projects by number for
 * IVorgangLoadService. Both the search path and LoadAsync narrow the query with the same two
 * IRechtService restrictions before mapping, so both paths hide the same projects.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
    /// <summary>
    /// The base constructor receives the right Projekt_Aufruf, ProjNr as both the first and the
    /// third selector, ProjBezeichnung, and a lambda that ignores its input and always yields
    /// LookupType.Projekt.
    /// </summary>
    internal class VorgangSucheProjektService(ILogger<VorgangSucheProjektService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<Projekt, DtoVorgangSucheErgebnisProjekt, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Projekt_Aufruf, p => p.ProjNr, p => p.ProjBezeichnung, p => p.ProjNr, _ => LookupType.Projekt), IVorgangSucheProjektService, IVorgangLoadService
    {
        /// <summary>
        /// Projekt is the only lookup type this service declares.
        /// </summary>
        protected override LookupType[] LookupTypes { get; } = { LookupType.Projekt };

        /// <summary>
        /// The "text" filter is an expression tree, so it can be translated into the database
        /// query. A project matches when the term occurs as a substring in any listed field: the
        /// project number and name, six fields from each of the four addresses, and the other
        /// project fields.
        /// </summary>
        protected override Dictionary<string, Expression<Func<Projekt, string, bool>>> FilterTypes { get; } = new Dictionary<string, Expression<Func<Projekt, string, bool>>>
        {
            { "text", (current, term) => current.ProjNr.Contains(term) || 
                                         current.ProjBezeichnung.Contains(term) ||
                                         current.RechnungsAdresse.AdrNrGes.Contains(term) ||
                                         current.RechnungsAdresse.Name.Contains(term) ||
                                         current.RechnungsAdresse.Strasse.Contains(term) ||
                                         current.RechnungsAdresse.Ort.PLZ.Contains(term) ||
                                         current.RechnungsAdresse.Ort.Ort.Contains(term) ||
                                         current.RechnungsAdresse.Zusatz.Contains(term) ||
                                         current.BauherrenAdresse.AdrNrGes.Contains(term) ||
                                         current.BauherrenAdresse.Name.Contains(term) ||
                                         current.BauherrenAdresse.Strasse.Contains(term) ||
                                         current.BauherrenAdresse.Ort.PLZ.Contains(term) ||
                                         current.BauherrenAdresse.Ort.Ort.Contains(term) ||
                                         current.BauherrenAdresse.Zusatz.Contains(term) ||
                                         current.ProjektAdresse.AdrNrGes.Contains(term) ||
                                         current.ProjektAdresse.Name.Contains(term) ||
                                         current.ProjektAdresse.Strasse.Contains(term) ||
                                         current.ProjektAdresse.Ort.PLZ.Contains(term) ||
                                         current.ProjektAdresse.Ort.Ort.Contains(term) ||
                                         current.ProjektAdresse.Zusatz.Contains(term) ||
                                         current.ArchitektenAdresse.AdrNrGes.Contains(term) ||
                                         current.ArchitektenAdresse.Name.Contains(term) ||
                                         current.ArchitektenAdresse.Strasse.Contains(term) ||
                                         current.ArchitektenAdresse.Ort.PLZ.Contains(term) ||
                                         current.ArchitektenAdresse.Ort.Ort.Contains(term) ||
                                         current.ArchitektenAdresse.Zusatz.Contains(term) ||
                                         current.ExterneAuftragsnr.Contains(term) ||
                                         current.Auftraggeber.Contains(term) ||
                                         current.Info1.Contains(term) ||
                                         current.Info2.Contains(term) ||
                                         current.Info3.Contains(term) ||
                                         current.SachBearb.Contains(term) ||
                                         current.Vertrieb.Contains(term) ||
                                         current.Ansprechpartner.Contains(term) ||
                                         current.Kategorie.KategorieBez.Contains(term) ||
                                         current.QualifikationId.Contains(term) ||
                                         current.Abteilung.Bezeichnung.Contains(term) },
        };


        /// <summary>
        /// Adds the project-specific members on top of the mapping passed in by the base class.
        /// </summary>
        protected override void CreateZusaetzlichesMapping(IMappingExpression<Projekt, DtoVorgangSucheErgebnisProjekt> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
        {
            // The four address members are mapped from ArchAdr, RechAdr, BauHrAdr and ProjAdr, not
            // from the address navigations the filters search. AchitektenAdresse is the DTO
            // member's own name.
            mappingExpression.ForMember(dto => dto.AuftragStatus, opt => opt.MapFrom(entity => entity.AuftragStatus))
                .ForMember(dto => dto.AchitektenAdresse, opt => opt.MapFrom(entity => entity.ArchAdr))
                .ForMember(dto => dto.Rechnungsadresse, opt => opt.MapFrom(entity => entity.RechAdr))
                .ForMember(dto => dto.BauherrenAdresse, opt => opt.MapFrom(entity => entity.BauHrAdr))
                .ForMember(dto => dto.Lieferadresse, opt => opt.MapFrom(entity => entity.ProjAdr));

            // Only Aktivitaet and Archiv set Bezugsnummer and Bezugsart here; any other Bezugsziel
            // leaves both members to the base mapping.
            switch (bezugsziel)
            {
                case Bezugsziel.Aktivitaet:
                    // For activities the reference is the project number with Bezugsart.Projekt.
                    mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.ProjNr))
                        .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.Projekt));
                    break;
                case Bezugsziel.Archiv:
                    // For the archive the same number is used, but with Bezugsart.ProjektArchiv.
                    mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.ProjNr))
                        .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.ProjektArchiv));
                    break;

            }
        }

        /// <summary>
        /// Each criterion that is not null adds its own Where, so all given criteria must hold
        /// together (AND). Criteria left null do not filter.
        /// </summary>
        protected override async Task<IQueryable<Projekt>> BaueAbfrageAsync(IQueryable<Projekt> query, DtoVorgangSucheBase suche)
        {
            // The `as` cast yields null for a null argument or any other DTO type, and both cases
            // end in the exception at the end of the method.
            var dtoVorgangSuchProjekt = suche as DtoVorgangSucheProjekt;
            if (dtoVorgangSuchProjekt != null)
            {
                if (dtoVorgangSuchProjekt.ProjektNr != null)
                {
                    query = query.Where(current => current.ProjNr.Contains(dtoVorgangSuchProjekt.ProjektNr));
                }

                if (dtoVorgangSuchProjekt.Bezeichnung != null)
                {
                    query = query.Where(current => current.ProjBezeichnung.Contains(dtoVorgangSuchProjekt.Bezeichnung));
                }

                if (dtoVorgangSuchProjekt.ArchitektSuchbegriff != null)
                {
                    // The architect term matches on either the address name or its address number.
                    query = query.Where(q => q.ArchitektenAdresse.Name.Contains(dtoVorgangSuchProjekt.ArchitektSuchbegriff) || q.ArchitektenAdresse.AdrNrGes.Contains(dtoVorgangSuchProjekt.ArchitektSuchbegriff));
                }

                if (dtoVorgangSuchProjekt.BauherrSuchbegriff != null)
                {
                    query = query.Where(q => q.BauherrenAdresse.Name.Contains(dtoVorgangSuchProjekt.BauherrSuchbegriff) || q.BauherrenAdresse.AdrNrGes.Contains(dtoVorgangSuchProjekt.BauherrSuchbegriff));
                }

                if (dtoVorgangSuchProjekt.RechnungsadresseSuchbegriff != null)
                {
                    query = query.Where(q => q.RechnungsAdresse.Name.Contains(dtoVorgangSuchProjekt.RechnungsadresseSuchbegriff) || q.RechnungsAdresse.AdrNrGes.Contains(dtoVorgangSuchProjekt.RechnungsadresseSuchbegriff));
                }

                if (dtoVorgangSuchProjekt.Postleitzahl != null)
                {
                    // A single postcode term matches when it occurs in any of the four addresses.
                    // For example, searching for 80 keeps a project whose billing address has
                    // postcode 80331, even if its site address has a different postcode.
                    query = query.Where(q => q.RechnungsAdresse.Ort.PLZ.Contains(dtoVorgangSuchProjekt.Postleitzahl) || q.ArchitektenAdresse.Ort.PLZ.Contains(dtoVorgangSuchProjekt.Postleitzahl) || q.BauherrenAdresse.Ort.PLZ.Contains(dtoVorgangSuchProjekt.Postleitzahl) || q.ProjektAdresse.Ort.PLZ.Contains(dtoVorgangSuchProjekt.Postleitzahl));

                }

                if (dtoVorgangSuchProjekt.Baumassnahme != null)
                {
                    query = query.Where(q => q.ProjektAdresse.Name.Contains(dtoVorgangSuchProjekt.Baumassnahme) || q.ProjektAdresse.AdrNrGes.Contains(dtoVorgangSuchProjekt.Baumassnahme));
                }

                if (dtoVorgangSuchProjekt.Status != null)
                {
                    // Status values are cast to ProjektHauptstatus. The array is built outside the
                    // expression so that the query can match against it as a set.
                    var status = dtoVorgangSuchProjekt.Status.Select(s => (ProjektHauptstatus)s).ToArray();
                    // Projects without an AuftragStatus are dropped whenever a status list is
                    // given. An empty list matches no project at all.
                    query = query.Where(q => q.AuftragStatus.HasValue && status.Contains(q.AuftragStatus.Value));
                }   
                
                if (dtoVorgangSuchProjekt.Beginn != null)
                {
                    // Beginn and Stop both bound the project's own Beginn value, and both bounds
                    // are inclusive. Giving both keeps projects whose start lies within that
                    // range, including the end points.
                    query = query.Where(q => q.Beginn >= dtoVorgangSuchProjekt.Beginn);
                }

                if (dtoVorgangSuchProjekt.Stop != null)
                {
                    query = query.Where(q => q.Beginn <= dtoVorgangSuchProjekt.Stop);
                }

                // The rights restriction is added after the user's filters. A null result means
                // the user has no restriction.
                var beschraenkung = await this.RechtService.ErzeugeBeschraenkterProjektzugriffAsync();
                if (beschraenkung != null)
                {
                    query = query.Where(beschraenkung);
                }

                var restriktionen = await this.RechtService.ErzeugeBeschraenkterProjektAdresszugriffAsync();
                // Aggregate chains each address restriction as its own Where, so a project must
                // pass all of them. A null list returns the query unchanged.
                return restriktionen?.Aggregate(query, (current,beschraenkung) => current.Where(beschraenkung)) ?? query;
            }

            // Reached only when the `as` cast at the top of the method failed.
            throw new ArgumentOutOfRangeException(nameof(suche));
            
        }

        /// <summary>
        /// The project number is the sort key; LoadAsync applies it in descending order.
        /// </summary>
        protected override Expression<Func<Projekt, string>> SortKriterium => p => p.ProjNr;

        /// <summary>
        /// Returns the projects whose numbers are in keys. Numbers that do not exist or that the
        /// rights filter hides are left out without an error.
        /// </summary>
        public async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadAsync(IEnumerable<string> keys, Bezugsziel bezugsziel)
        {
            Logger.LogTrace("{Method} ({keys}, {bezugsziel})", nameof(LoadAsync), keys, bezugsziel);
            // The keys are read into a list once. The emptiness check and the query then use the
            // same values, and the input is not enumerated twice.
            var keyList = keys.ToList();

            if (!keyList.Any())
            {
                // With no keys the method returns before building a mapping or calling the rights
                // service.
                return Array.Empty<DtoVorgangSucheErgebnisBase>();
            }

            var configuration = GetMappingConfiguration(LookupType.Projekt, bezugsziel);
            // Duplicate keys do not duplicate rows, because the keys are only used for a
            // membership test.
            var query = AlvedorContext.Projekt.Where(r => keyList.Contains(r.ProjNr));
            // The restrictions here are the same two as in BaueAbfrageAsync, applied in the same
            // order.
            var beschraenkung = await this.RechtService.ErzeugeBeschraenkterProjektzugriffAsync();
            if (beschraenkung != null)
            {
                query = query.Where(beschraenkung);
            }

            var restriktionen = await this.RechtService.ErzeugeBeschraenkterProjektAdresszugriffAsync();
            query = restriktionen?.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung)) ?? query;

            // ProjectTo turns the mapping into part of the query, so the database returns only
            // what the DTO needs. The rows come back in descending project-number order.
            return await query.OrderByDescending(SortKriterium).ProjectTo<DtoVorgangSucheErgebnisProjekt>(configuration)
                .ToArrayAsync();
        }
    }
}
