using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Shared.Exceptions;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
	/// <summary>
	/// Implementiert die <see cref="Vorgangssuche"/> für den Vorgang
	/// `Wartungsaufträge`.
	/// </summary>
	internal class VorgangSucheWwv2WartauftragService(ILogger<VorgangSucheWwv2WartauftragService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<RegieWartungAnlage, DtoVorgangSucheErgebnisWartungAuftrag, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Wartung_Auftraege, a => a.Regie.ProjNr, a => a.Regie.ProjBezeichnung, a => a.Regie.ProjNr, _ => LookupType.Wartungsauftrag),
		IVorgangSucheWartungAuftragService, IVorgangLoadService
	{
		#region Eigenschaften

		/// <summary>
		/// Die zu Suche gehörende Lookup-Type
		/// </summary>
		protected override LookupType[] LookupTypes { get; } = { LookupType.Wartungsauftrag };

		/// <summary>
		/// Das Sortierkriteria der Abfrage.
		/// </summary>
		protected override System.Linq.Expressions.Expression<Func<RegieWartungAnlage, string>> SortKriterium => regie => regie.Regie.ProjNr;

		/// <summary>
		/// Die dem Lookup-Typ zugeordneten Filter.
		/// </summary>
		protected override Dictionary<string, System.Linq.Expressions.Expression<Func<RegieWartungAnlage, string, bool>>> FilterTypes { get; } = new();

		#endregion Eigenschaften


		#region Methoden

		/// <summary>
		/// Erstellt das Ergebnismapping.
		/// </summary>
		/// <param name="mappingExpression">Der mappingExpression.</param>
		/// <param name="bezugsziel">Der zugrunde liegende Bezugstyp.</param>
		/// <param name="lookupType">Der Lookup-Type.</param>
		protected override void CreateZusaetzlichesMapping(IMappingExpression<RegieWartungAnlage, DtoVorgangSucheErgebnisWartungAuftrag> mappingExpression
			, Bezugsziel                                                                                                                 bezugsziel
			, LookupType                                                                                                                 lookupType)
		{
			// Für den Report wird zudem der Auftragsstatus benötigt - wir
			// ersetzen daher den übergebenen Wert.
			mappingExpression.ForMember(dto => dto.AuftragStatus, opt => opt.MapFrom(entity => entity.Regie.AuftragStatus));
			// Rechnungsadresse and Lieferadresse come from the Regie side, owner and Hausverwalter
			// from the joined Anlage. RegieWartungAnlage carries both sides of the join.
			mappingExpression.ForMember(dto => dto.Rechnungsadresse, opt => opt.MapFrom(entity => entity.Regie.ProjAdr));
			mappingExpression.ForMember(dto => dto.EigentuemerAdresse, opt => opt.MapFrom(entity => entity.Anlage.AdresseEigentuemerKuerzel));
			mappingExpression.ForMember(dto => dto.HausverwalterAdresse, opt => opt.MapFrom(entity => entity.Anlage.AdresseHausverwalterKuerzel));
			mappingExpression.ForMember(dto => dto.Lieferadresse, opt => opt.MapFrom(entity => entity.Regie.BauHrAdr));
			mappingExpression.ForMember(dto => dto.Wartungsanlagennummer, opt => opt.MapFrom(entity => entity.Regie.Anlagennummer));
			mappingExpression.ForMember(dto => dto.AnlagenBetreff, opt => opt.MapFrom(entity => entity.Anlage.Bezeichnung));
			mappingExpression.ForMember(dto => dto.Anlagenart, opt => opt.MapFrom(entity => entity.Regie.Anlagenart));

			// Das Bezugssystem wirkt sich auch hier aus.
			switch (bezugsziel)
			{
				// Aktivitaet refers to the Anlage number of the order, Archiv to its project
				// number.
				case Bezugsziel.Aktivitaet:
					mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.Regie.Anlagennummer));
					mappingExpression.ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.WartungsAnlagenNr));

					break;

				case Bezugsziel.Archiv:
					mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.Regie.ProjNr));
					mappingExpression.ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.ProjektNr));

					break;
			}
		}


		/// <summary>
		/// Baut die `base`-Abfrage, Beschränkungen- und Filter aller Suchtypen auf. Teil
		/// eines Template-Method-Pattern.
		/// </summary>
		/// <param name="query">Die abzuarbeitende Query.</param>
		/// <param name="suche">Die zugrunde liegende Suchanfrage.</param>
		/// <returns>Die vorbereitete Abfrage.</returns>
		protected override async Task<IQueryable<RegieWartungAnlage>> BaueAbfrageAsync(IQueryable<RegieWartungAnlage> query
			, DtoVorgangSucheBase                                                      suche)
		{
			// Wir berücksichtigen nun die einzelnen Begriff, indem wir jeden Begriff als
			// AND betrachten, jedoch die entsprechenden die Felder als ODER.
			query = suche.Begriffe.Aggregate(query, (current
			                                      , term) => current.Where(r => r.Regie.ProjNr.Contains(term)
			                                                                    || r.Regie.ProjBezeichnung.Contains(term)
			                                                                    || r.Regie.RechnungsAdresse.AdrNrGes.Contains(term)
			                                                                    || r.Regie.RechnungsAdresse.Name.Contains(term)
			                                                                    || r.Regie.RechnungsAdresse.Strasse.Contains(term)
			                                                                    || r.Regie.RechnungsAdresse.Ort.PLZ.Contains(term)
			                                                                    || r.Regie.RechnungsAdresse.Ort.Ort.Contains(term)
			                                                                    || r.Regie.RechnungsAdresse.Zusatz.Contains(term)
			                                                                    || r.Regie.BauherrenAdresse.AdrNrGes.Contains(term)
			                                                                    || r.Regie.BauherrenAdresse.Name.Contains(term)
			                                                                    || r.Regie.BauherrenAdresse.Strasse.Contains(term)
			                                                                    || r.Regie.BauherrenAdresse.Ort.PLZ.Contains(term)
			                                                                    || r.Regie.BauherrenAdresse.Ort.Ort.Contains(term)
			                                                                    || r.Regie.BauherrenAdresse.Zusatz.Contains(term)
			                                                                    || r.Regie.ProjektAdresse.AdrNrGes.Contains(term)
			                                                                    || r.Regie.ProjektAdresse.Name.Contains(term)
			                                                                    || r.Regie.ProjektAdresse.Strasse.Contains(term)
			                                                                    || r.Regie.ProjektAdresse.Ort.PLZ.Contains(term)
			                                                                    || r.Regie.ProjektAdresse.Ort.Ort.Contains(term)
			                                                                    || r.Regie.ProjektAdresse.Zusatz.Contains(term)
			                                                                    || r.Regie.ExterneAuftragsnr.Contains(term)
			                                                                    || r.Regie.Auftraggeber.Contains(term)
			                                                                    || r.Regie.Info1.Contains(term)
			                                                                    || r.Regie.Info2.Contains(term)
			                                                                    || r.Regie.Info3.Contains(term)
			                                                                    || r.Regie.Kategorie.KategorieBez.Contains(term)
			                                                                    || r.Regie.Qualifikation.Contains(term)
			                                                                    || r.Regie.Abteilung.Bezeichnung.Contains(term)
			                                                                    || r.Regie.SachBearb.Contains(term)));

			// Wir ergänzen noch unsere Beschränkungen - das Navigationsattribute ist die
			// `Regie`.
			var beschraenkungen = await RechtService.ErzeugeBeschraenkterRegieWartungAnlageAdresszugriffAsync();

			// Null means no restriction. The expressions target RegieWartungAnlage, so LoadAsync
			// can apply them to its own joined queries as well.
			if (beschraenkungen != null)
			{
				query = beschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
			}

			// Wir benötigen nun die Filterkomponente der Suche - sowie die Typen.
			if (suche.SucheType == SucheType.Aktive)
			{
				// Only these three main states count as active.
				var status = new[] { RegieHauptStatus.Neu, RegieHauptStatus.Begonnen, RegieHauptStatus.Wartung };

				// Value on the nullable AuftragStatus is translated to SQL. An order with no
				// status matches none of the three and is excluded.
				query = query.Where(r => status.Contains(r.Regie.AuftragStatus.Value));
			}

			// Wir gruppieren die `DtoVorgangSucheFilter` nach Typen
			foreach (var group in suche.Filter.GroupBy(f => f.Type))
			{
				// Wir erstellen einen `PredicatBuilder` und ergänzen nun für jeden Filter die
				// ODER-Verknüpfung.
				var predicateBuilder = PredicateBuilder.New<RegieWartungAnlage>();

				// Filters of one type are ORed, and the separate Where per group ANDs the types.
				// Example: A=x, A=y, B=z gives (A=x OR A=y) AND B=z. Invoke translates only
				// because the private overload made the query expandable with AsExpandable. Every
				// filter type in the request must be a key of FilterTypes.
				predicateBuilder = group.Aggregate(predicateBuilder, (current
				                                                   , filter) => current.Or(item => FilterTypes[group.Key].Invoke(item, filter.Wert)));

				// Zuletzt ergänzen wir den Teilausdruck des Filters.
				query = query.Where(predicateBuilder);
			}

			return query;
		}


		/// <summary>
		/// Liefert die Ergebnisdaten zum Abruf.
		/// </summary>
		/// <param name="keys">Die zu ladenden Schlüssel.</param>
		/// <param name="bezugsziel">Der Zielbezug.</param>
		/// <returns>Eine Aufzählung mit Ergebnissen.</returns>
		public async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadAsync(IEnumerable<string> keys
			, Bezugsziel                                                                            bezugsziel)
		{
			Logger.LogTrace("{Method} ({keys}, {bezugsziel})", nameof(LoadAsync), keys, bezugsziel);

			var keyList = keys.ToList();

			// With no keys the result is empty, with no rights lookup and no query.
			if (!keyList.Any())
			{
				return Array.Empty<DtoVorgangSucheErgebnisBase>();
			}

			// Wir benötigen zwei Attribute.
			var configuration = GetMappingConfiguration(LookupType.Wartungsauftrag, bezugsziel);

			// Wir führen zwei Abfragen aus - eine für die Anlagen und eine für die
			// Gruppenanlagen.
			var queryAnlagen = AlvedorContext.RegieWartung
				.Join(AlvedorContext.WartungAnlagen
					, regie => regie.Anlagennummer
					, anlage => anlage.AnlagenNr
					, (regie, anlage) => new RegieWartungAnlage
					                     {
					                     	Regie  = regie, Anlage = anlage
					                     })
				.Where(r => keyList.Contains(r.Regie.ProjNr));

			// These are inner joins, so an order whose Anlagennummer matches neither
			// WartungAnlagen nor WartungGruppenanlagen is never loaded. Unlike the search, no
			// terms, Aktive status or filters apply here, only the keys and the restrictions.
			var queryGruppenanlagen = AlvedorContext.RegieWartung
				.Join(AlvedorContext.WartungGruppenanlagen
					, regie => regie.Anlagennummer
					, anlage => anlage.AnlagenNr
					, (regie, anlage) => new RegieWartungAnlage
					                     {
					                     	Regie  = regie, Anlage = anlage
					                     })
				.Where(r => keyList.Contains(r.Regie.ProjNr));


			// Wir benötigen noch die Beschränkungen.
			var beschraenkungen = await RechtService.ErzeugeBeschraenkterRegieWartungAnlageAdresszugriffAsync();

			if (beschraenkungen != null)
			{
				// Materialised once, because the same restriction sequence is applied to two
				// queries.
				var temp = beschraenkungen.ToList();
				queryAnlagen          = temp.Aggregate(queryAnlagen, (current, beschraenkung) => current.Where(beschraenkung));
				queryGruppenanlagen = temp.Aggregate(queryGruppenanlagen, (current, beschraenkung) => current.Where(beschraenkung));
			}

			// Zuletzt holen wir und auf und bauen unser Ergebnis zusammen. Das
			// Sortierkriterium ist dabei verpflichtend
			var auftraegeAnlagen = await queryAnlagen.OrderByDescending(SortKriterium).ProjectTo<DtoVorgangSucheErgebnisWartungAuftrag>(configuration)
				.ToArrayAsync();
			// Each query is sorted only within itself. The combined order is restored in memory
			// below.
			var auftraegeGruppen = await queryGruppenanlagen.OrderByDescending(SortKriterium).ProjectTo<DtoVorgangSucheErgebnisWartungAuftrag>(configuration)
				.ToArrayAsync();

			// Two descending lists appended one after the other are not descending as a whole,
			// hence the second sort. An Anlagennummer found in both tables yields a row from each.
			return auftraegeAnlagen.Concat(auftraegeGruppen).OrderByDescending(d => d.Vorgangsnummer);
		}


		/// <summary>
		/// Erstellt die für die Suche notwendige Abfrage und gibt das Ergebnis als
		/// Anzahl zurück.
		/// </summary>
		/// <param name="suche">Die zugrunde liegende Suchanfrage.</param>
		/// <returns>Eine {<see cref="DtoVorgangSucheErgebnisKategorie"/> mit dem
		/// Suchergebnis.</returns>
		public override async Task<DtoVorgangSucheErgebnisKategorie> CountAsync(DtoVorgangSucheAnzahl suche)
		{
			Logger.LogTrace("{Method} ({@suche})", nameof(CountAsync), suche);

			// Wir prüfen die grundsätzliche Ausführbarkeit der Suche
			if (!await KannSuchenAsync(suche))
			{
				// If the search is not allowed, this returns a category with default Name and
				// Anzahl instead of null.
				return new DtoVorgangSucheErgebnisKategorie();
			}

			// Wir bauen zunächst die Abfragen auf. Anlagen
			var queryAnlagen = await BaueAbfrageAsync(suche, Anlagenart.Anlage);

			// und Gruppenanlagen
			var queryGruppenanlagen = await BaueAbfrageAsync(suche, Anlagenart.Gruppe);

			// Zuletzt holen wir die Anzahl der Eintraege.
			var countAuftraegeAnlagen = await queryAnlagen.CountAsync();
			// Two separate COUNT queries, and the total is their sum. Example: 12 orders on
			// Anlagen and 3 on Gruppen give Anzahl 15.
			var countAuftraegeGruppen = await queryGruppenanlagen.CountAsync();

			return new DtoVorgangSucheErgebnisKategorie
			       {
				   Name = BaueAlternativerKategorieName(suche), Anzahl = countAuftraegeAnlagen + countAuftraegeGruppen
			       };
		}


		/// <summary>
		/// Erstellt die für die Suche notwendige Abfrage und gibt das Ergebnis zurück.
		/// </summary>
		/// <param name="suche">Die zugrunde liegende Suchanfrage.</param>
		/// <returns>Eine Aufzählung mit Vorgangsdtos mit dem Suchergebnis.</returns>
		public override async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> SearchAsync(DtoVorgangSuche suche)
		{
			Logger.LogTrace("{Method} ({@suche})", nameof(SearchAsync), suche);

			// Wir prüfen die grundsätzliche Ausführbarkeit der Suche
			if (!await KannSuchenAsync(suche))
			{
				// If the search is not allowed, the result is empty and no query is built.
				return Array.Empty<DtoVorgangSucheErgebnisWartungAuftrag>();
			}

			// Wir benötigen zwei Attribute.
			var configuration = GetMappingConfiguration(suche.LookupType, suche.Bezugsziel);

			// Wir bauen zunächst die Abfragen auf. Anlagen
			var queryAnlagen = await BaueAbfrageAsync(suche, Anlagenart.Anlage);

			// und Gruppenanlagen
			var queryGruppenanlagen = await BaueAbfrageAsync(suche, Anlagenart.Gruppe);

			// Zuletzt holen wir die Ergebnisse - Anlagen und Gruppenanlagen
			var auftraegeAnlagen = await queryAnlagen.OrderByDescending(SortKriterium).Take(suche.Offset + suche.Count)
				.ProjectTo<DtoVorgangSucheErgebnisWartungAuftrag>(configuration).ToArrayAsync();

			// Each source fetches Offset + Count rows, because one page of the merged list may
			// come wholly from either source. Example: Offset 20, Count 10 loads up to 30 rows
			// from each source, at most 60 in memory. The first 30 of the merged order lie among
			// these, so Skip(20).Take(10) yields the correct page. The number of rows loaded grows
			// with the page number.
			var auftraegeGruppen = await queryGruppenanlagen.OrderByDescending(SortKriterium).Take(suche.Offset + suche.Count)
				.ProjectTo<DtoVorgangSucheErgebnisWartungAuftrag>(configuration).ToArrayAsync();

			// Ergebniss vereinigen - Ergebnis ist DESC nach der ProjNr sortiert
			return auftraegeAnlagen.Concat(auftraegeGruppen).OrderByDescending(d => d.Vorgangsnummer).Skip(suche.Offset).Take(suche.Count);
		}


		/// <summary>
		///Erstellt die Linq-Abfrage für die Suche, hier die radikale Abweichung von den
		/// normalen Aufträgen
		/// </summary>
		/// <param name="suche">Die Suchparameter. Im falle der WWV² Wartungsaufträge
		/// Basis, da dies suche für alle Typen von Wartung ist</param>
		/// <param name="anlagenart">Der Anlagen Typ</param>
		/// <returns>Linq-Abfrage inkl. Joins der passenden Tabellen (abhängig von
		/// Anlagenart</returns>
		private async Task<IQueryable<RegieWartungAnlage>> BaueAbfrageAsync(DtoVorgangSucheBase suche
			, Anlagenart                                                                          anlagenart)
		{
			// Anlagen and Gruppenanlagen are separate tables, so each needs its own join.
			// AsExpandable lets LinqKit expand the Invoke calls in the filter predicates. Any
			// other Anlagenart throws AlvedorArgumentException.
			var joinedRegieWartungWartungAnlage = anlagenart switch
			                                      {
			                                      Anlagenart.Anlage =>
				                                      AlvedorContext.RegieWartung
				                                      .Join(AlvedorContext.WartungAnlagen
					                                      , regie => regie.Anlagennummer
					                                      , anlage => anlage.AnlagenNr
					                                      , (regie, anlage) => new RegieWartungAnlage
					                                                           {
					                                                           	Regie  = regie, Anlage = anlage
					                                                           })
				                                      .AsExpandable(),
			                                      Anlagenart.Gruppe =>
				                                      AlvedorContext.RegieWartung
				                                      .Join(AlvedorContext.WartungGruppenanlagen
					                                      , regie => regie.Anlagennummer
					                                      , anlage => anlage.AnlagenNr
					                                      , (regie, anlage) => new RegieWartungAnlage
					                                                           {
					                                                           	Regie  = regie, Anlage = anlage
					                                                           })
				                                      .AsExpandable(),
			                                      _ =>
				                                      throw new AlvedorArgumentException($"Die angegebene Anlagenart `{anlagenart}` entspricht nicht `Anlage` oder `Gruppe`")
			                                      };

			// Passes the joined query to the override taking (IQueryable, DtoVorgangSucheBase).
			// That override adds the terms, restrictions, Aktive status and filters.
			var query = await BaueAbfrageAsync(joinedRegieWartungWartungAnlage, suche);

			// das wars
			return query;
		}

		#endregion Methoden
	}
}
