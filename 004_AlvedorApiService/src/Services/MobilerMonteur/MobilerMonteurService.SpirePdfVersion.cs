/*
 * Reads the signature data of an installation journal entry (MontJourn) and returns it as a Base64
 * PDF, alongside AutoMapper configurations and change-info lookups for syncing. The PDF methods
 * share one path: load the journal, require that the logged-in fitter owns it, collect signature
 * items joined to their report templates, render the first page of each stored PDF to a BMP temp
 * file, then merge them at template positions through the client's FileRenderer. When there are no
 * signature items, they fall back to a file kept in server media, and failing that to merging the
 * newest legacy PDF per template. Temp files are collected while rendering and deleted at the end.
 * A separate static helper builds a lowercase hex MD5 digest of a string.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Benutzer;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.MobilerMonteur.Auftraege;
using Alvedor.Api.Service.Dto.MobilerMonteur.Geraeteverwaltung;
using Alvedor.Api.Service.Dto.MobilerMonteur.SchnellerfassungRapport;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.Projekte;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.DtAppServExtensions;
using Alvedor.Api.Service.Extensions.QueryExtensions;
using Alvedor.Api.Service.Services.DataAccess.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.Security.Contracts;
using Alvedor.Api.Model.Entities.Dbo;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Spire.Doc;
using Alvedor.Api.Service.Dto.Artikel;
using Microsoft.AspNetCore.Http;
using Alvedor.Api.Service.Extensions.BinaryData;
using static Alvedor.Api.Service.Dto.Artikel.DtoArtikelAnhang.DtoArtikelAnhangResult;
using Alvedor.Api.Service.Enums.Montageauftrag;
using Alvedor.Api.Model.Entities.KundenPortal;
using System.Threading.Tasks;
using Alvedor.Api.Service.Models.MobilerMonteur;
using Spire.Pdf;
using PdfSharpCore.Pdf.IO;
using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;
using PdfSharpCore.Drawing.Layout;
using Alvedor.Api.Service.Dto.Montageauftrag.Component.Arbeitszeit;
using Alvedor.Api.Service.Dto.Montageauftrag.Component.Texte;
using Alvedor.Api.Service.Report.Montageauftrag;
using Alvedor.Api.Service.Auftragsstamm.Dto.MobilerMonteur.Artikel.EkPreis;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Service.Extensions.ElasticSearch;
using Alvedor.Api.Service.Dto.Adressen.Filter;
using Alvedor.Api.Service.Models.Adressen;
using Alvedor.Api.Service.Extensions.StreamExtensions;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Model.Entities.Projektdaten;
using System.Security.Cryptography;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragUnterschriften;
using Alvedor.Api.Service.Services.Integrations.GarleVio.Dto.MontageauftragTerminAenderung;
using static Alvedor.Api.Service.Dto.MobilerMonteur.DtoMobilerMonteurMontageauftragUnterschriftenResult.TestMarkerSignUpdateRequest;
using Alvedor.Api.Service.Dto.MobilerMonteur.Statistik;
using static Alvedor.Api.Service.Dto.MobilerMonteur.DtoMobilerMonteurAuftragShare;
using Alvedor.Api.Model.Entities.Mde;
using Alvedor.ElasticSearch.Library;
using Newtonsoft.Json;
using Alvedor.Api.Service.Exceptions;
using Alvedor.Api.Model.CodeEntities.Dbo;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
	internal partial class MobilerMonteurService : IMobilerMonteurService
	{
		/// <summary>
		/// Creates a new MapperConfiguration on every call, so each ReadAuftragChangeInfo overload
		/// builds and discards its own configuration.
		/// </summary>
		private static MapperConfiguration CreateAuftragSyncInfoMapperConfiguration()
		{
			return new MapperConfiguration(cfg =>
			{
				// LetzteAenderung uses EditDate when it is set and CreateDate otherwise, so a
				// record that was never edited still gets a change timestamp.
				cfg.CreateMap<MontJourn, DtoMobilerMonteurAuftragSyncInfo>()
					.ForMember(d => d.MontageauftragNummer, opt => opt.MapFrom(e => e.Montageauftragsnummer))
					.ForMember(d => d.Betreff, opt => opt.MapFrom(e => e.Betreff))
					.ForMember(d => d.MontageauftragId, opt => opt.MapFrom(e => e.MontJournId))
					.ForMember(d => d.LetzteAenderung, opt => opt.MapFrom(e => e.EditDate ?? e.CreateDate));
			});
		}

		private static MapperConfiguration CreateAnhangMapperConfiguration()
		{
			return new MapperConfiguration(cfg =>
			{
				// A null Art becomes the enum's default value, and OneWay is true only when
				// UebertragungsArt equals 1; the Item-prefixed columns feed the description, file
				// name and extension.
				cfg.CreateMap<MontJournBase64Items, DtoMobilerMonteurAnhang>()
					.ForMember(a => a.Art, opt => opt.MapFrom(i => i.Art == null ? default(AnhangArt) : i.Art))
					.ForMember(a => a.Beschreibung, opt => opt.MapFrom(i => i.ItemBeschreibung))
					.ForMember(a => a.Dateiname, opt => opt.MapFrom(i => i.ItemDateiname))
					.ForMember(a => a.Dateiendung, opt => opt.MapFrom(i => i.ItemEndung))
					.ForMember(a => a.OneWay, opt => opt.MapFrom(i => i.UebertragungsArt == 1))
					.ForMember(a => a.Dokumenttyp, opt => opt.MapFrom(i => i.DokumentTyp));
			});
		}

		/// <summary>
		/// Projects one journal by id into sync info and wraps it in a one-element queryable;
		/// Single throws when no journal or more than one has that id, so callers never get an
		/// empty result.
		/// </summary>
		public IQueryable<DtoMobilerMonteurAuftragSyncInfo> ReadAuftragChangeInfo(int montageauftragId)
		{
			var mapperConfiguration = CreateAuftragSyncInfoMapperConfiguration();

			// ProjectTo turns the mapping into the query's SELECT, so the database returns only
			// the mapped columns.
			var queryResult = _dataAccessService.CreateReadOnlyUnrestrictedQuery<MontJourn>()
				.Where(x => x.MontJournId == montageauftragId)
				.ProjectTo<DtoMobilerMonteurAuftragSyncInfo>(mapperConfiguration)
				.Single();

			// The query already ran at Single, so AsQueryable here wraps an in-memory array rather
			// than a database query.
			return new[] { queryResult }.AsQueryable();
		}

		/// <summary>
		/// Matches by number after stripping leading zeros from the input, e.g. "000456" is
		/// compared as "456", while stored numbers are compared as they stand; Single throws on no
		/// match or several matches.
		/// </summary>
		public IQueryable<DtoMobilerMonteurAuftragSyncInfo> ReadAuftragChangeInfo(string montageauftragNummerIst)
		{
			var mapperConfiguration = CreateAuftragSyncInfoMapperConfiguration();

			var mappedResult = _dataAccessService.CreateReadOnlyUnrestrictedQuery<MontJourn>()
				.Where(x => x.Montageauftragsnummer == montageauftragNummerIst.TrimStart('0'))
				.ProjectTo<DtoMobilerMonteurAuftragSyncInfo>(mapperConfiguration)
				.Single();

			return new[] { mappedResult }.AsQueryable();
		}

		/// <summary>
		/// Test-only read gated by the ADMIN.ALLGEMEIN.TESTCAMPUS right; returns the first
		/// signature item of the journal that passes the template filter, or null when none does.
		/// </summary>
		public async Task<DtoMobilerMonteurAuftragUnterschriftenResult.DtoReadOnUnterschriften> ReadAuftragUnterschriftenReadOnTestAsync(int montageauftragsjournalId)
		{
			if (!Client.Security.IsGranted("ADMIN.ALLGEMEIN.TESTCAMPUS"))
			{
				throw new Exception("unerlaubter Zugriff auf ReadAuftragUnterschriftenReadOnTest!");
			}

			// Loads the journal by primary key; a missing id ends in an exception before any
			// signature query runs.
			var pk = new MontJourn.PK(montageauftragsjournalId);
			var montJourn = await _dataAccessService.GetByIdOrDefaultAsync(pk);
			if (montJourn == null)
			{
				throw new Exception("Invalid MontJourn.Id");
			}

			// The acting fitter id is the import interface id when the user has one, otherwise the
			// user id; the journal must name that id either as fitter or as internal
			// service-provider fitter.
			var loggedMonteurId = Client.CurrentUser.BenutzerInfo.FkImportSchnittstelle ?? Client.CurrentUser.BenutzerInfo.UserId;
			if (montJourn.FkMonteur != loggedMonteurId && montJourn.FkMonteurInternerDienstleister != loggedMonteurId)
			{
				throw new Exception("Monteur-ID dieses Montageauftrages gehört nicht zu angemelden Monteur");
			}

			// An item matches when its LLProject equals the name derived from its template's
			// branch: "Montageauftrag" for the Montageauftrag type, "Servicemeldung" for any of
			// the three service types, "NONE" otherwise. MA journals whose number starts with "S"
			// or equals "<NULL>" also accept any item tagged "Montageauftrag". Those journal
			// values are locals, so they enter the query as constants.
			var result = from montJournBase64Items in _dataAccessService.CreateReadOnlyUnrestrictedQuery<MontJournBase64Items>()
									 join llTemplate in _dataAccessService.CreateReadOnlyUnrestrictedQuery<LLTemplate>()
										 on montJournBase64Items.FkTemplate equals llTemplate.LLTemplateId
									 where
										  montJournBase64Items.FkMontJourn == montageauftragsjournalId
										  && (montJournBase64Items.LLProject == (
													 llTemplate.AdFkBranch == (int)LLTemplate.Type.Montageauftrag ?
														  "Montageauftrag" :
														  llTemplate.AdFkBranch == (int)LLTemplate.Type.Servicemeldung || llTemplate.AdFkBranch == (int)LLTemplate.Type.ServicemeldungV2 || llTemplate.AdFkBranch == (int)LLTemplate.Type.ServicemeldungUC ?
																  "Servicemeldung" :
																  "NONE")
												|| (montJourn.Vorgangsart == (int)DboMontageauftragsart.MA && montJourn.Montageauftragsnummer.StartsWith("S") && montJournBase64Items.LLProject == "Montageauftrag")
												|| (montJourn.Vorgangsart == (int)DboMontageauftragsart.MA && montJourn.Montageauftragsnummer == "<NULL>" && montJournBase64Items.LLProject == "Montageauftrag"))
									 select new DtoMobilerMonteurAuftragUnterschriftenResult.DtoReadOnUnterschriften()
									 {
										 Id = montJournBase64Items.MontJournBase64ItemKey.ItemKey, //just row id, never use this
										 MontJournID = montJournBase64Items.FkMontJourn,
										 Unterschrift = montJournBase64Items.ItemLargeObject,
										 Zeitpunkt = montJournBase64Items.InsDateTime.HasValue
											 ? montJournBase64Items.InsDateTime.Value
											 : DateTime.Now, // merken
										 Name = montJournBase64Items.ItemBeschreibung.Split("'")[3].Replace("_ ", " "),
										 Verschickt = false, // merken
										 LLProject = montJournBase64Items.LLProject,
										 Vorgangsart = montJourn.Vorgangsart,
										 Pfad = @"AlvedorMontage\"
									 };
			// Zeitpunkt falls back to the current time when InsDateTime is empty, and Name is the
			// fourth segment of the description split at apostrophes, with "_ " turned into a
			// space. No order is given, so with several matches the database decides which row
			// comes first.
			return result.FirstOrDefault();
		}

		/// <summary>
		/// Applies the same permission gate, then reuses the test read above and also exposes the
		/// signature bytes as text.
		/// </summary>
		public async Task<DtoMobilerMonteurAuftragUnterschriftenResult.DtoReadOnUnterschriftenJsonStrings> ReadAuftragUnterschriftenJsonStringReadOnTestAsync(int montageauftragsjournalId)
		{
			if (!Client.Security.IsGranted("ADMIN.ALLGEMEIN.TESTCAMPUS"))
			{
				throw new Exception("unerlaubter Zugriff auf ReadAuftragUnterschriftenReadOnTest!");
			}

			var item = await ReadAuftragUnterschriftenReadOnTestAsync(montageauftragsjournalId);

			// The bytes are decoded as UTF-16 little-endian (Encoding.Unicode); both strings come
			// from the same decode of the same bytes, so they are always equal.
			string jsonForPdfString = Encoding.Unicode.GetString(item.Unterschrift);
			string jsonAnalyzerString = Encoding.Unicode.GetString(item.Unterschrift);

			return new DtoMobilerMonteurAuftragUnterschriftenResult.DtoReadOnUnterschriftenJsonStrings
			{
				Unterschrift = item.Unterschrift,
				Zeitpunkt = item.Zeitpunkt,
				Name = item.Name,
				JsonForPdfString = jsonForPdfString,
				JsonAnalizerString = jsonAnalyzerString
			};
		}

		/// <summary>
		/// Produces the signature PDF for a journal. vomMonteur only selects the storage path
		/// passed to the merge; it does not change which items are read.
		/// </summary>
		public async Task<DtoMobilerMonteurAuftragUnterschriftenPdfResult> ReadAuftragUnterschriftenAlsPdf(int montageauftragsjournalId, bool vomMonteur)
		{
			var montJourn = await _dataAccessService.GetByIdOrDefaultAsync(new MontJourn.PK(montageauftragsjournalId));
			if (montJourn == null)
			{
				throw new Exception("Invalid MontJourn.Id");
			}

			// Same ownership check as in the test read: the fitter or the internal
			// service-provider fitter must equal the acting id.
			var loggedMonteurId = Client.CurrentUser.BenutzerInfo.FkImportSchnittstelle ?? Client.CurrentUser.BenutzerInfo.UserId;
			if (montJourn.FkMonteur != loggedMonteurId && montJourn.FkMonteurInternerDienstleister != loggedMonteurId)
			{
				throw new Exception("Monteur-ID dieses Montageauftrages gehört nicht zu angemelden Monteur");
			}

			// The empty list is replaced by the query result. Each marker carries the raw PDF
			// bytes, the timestamp (now when missing), the signer name from the description and
			// the bare file name, because Path.GetFileName drops any directory part of
			// ItemDateiname.
			var markerAlleZusammen = new List<MarkerUnterschriftenZusammen>();
			markerAlleZusammen = await _dataAccessService.CreateReadOnlyUnrestrictedQuery<MontJournBase64Items>()
				.Join(_dataAccessService.CreateReadOnlyUnrestrictedQuery<LLTemplate>(),
					one => one.FkTemplate,
					two => two.LLTemplateId,
					(one, two) => new { MontJournBase64Items = one, LLTemplate = two })
				.Where(x =>
					x.MontJournBase64Items.FkMontJourn == montageauftragsjournalId
					&& (x.MontJournBase64Items.LLProject == (
							x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.Montageauftrag ?
								"Montageauftrag" :
								x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.Servicemeldung || x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.ServicemeldungV2 || x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.ServicemeldungUC ?
										"Servicemeldung" :
										"NONE")
					  || (montJourn.Vorgangsart == (int)DboMontageauftragsart.MA && montJourn.Montageauftragsnummer.StartsWith("S") && x.MontJournBase64Items.LLProject == "Montageauftrag")
					  || (montJourn.Vorgangsart == (int)DboMontageauftragsart.MA && montJourn.Montageauftragsnummer == "<NULL>" && x.MontJournBase64Items.LLProject == "Montageauftrag")))
				.ToListAsync(x => new MarkerUnterschriftenZusammen()
				{
					MontJournId = x.MontJournBase64Items.FkMontJourn,
					Unterschrift = x.MontJournBase64Items.ItemLargeObject,
					Zeitpunkt = x.MontJournBase64Items.InsDateTime.HasValue ? x.MontJournBase64Items.InsDateTime.Value : DateTime.Now,
					Name = x.MontJournBase64Items.ItemBeschreibung.Split("'")[3].Replace("_ ", " "),
					LLProject = x.MontJournBase64Items.LLProject,
					Dateiname = Path.GetFileName(x.MontJournBase64Items.ItemDateiname)
				});

			// Stays null when no branch below yields a PDF, and the method then returns null.
			Base64EncodedPdfFileWithName result = null;

			// alle PDFs als BMP speichern...
			List<string> tempFiles = new List<string>();
			// cnt numbers the temp files 1, 2, 3 in marker order, and the GUID keeps names apart
			// across parallel calls; e.g. marker 2 with Dateiname "a.pdf" becomes
			// "Temp\\TempSignUbergabe2_<guid>_a.pdf".
			int cnt = 0;
			foreach (var marker in markerAlleZusammen)
			{
				cnt += 1;
				// Serialized before BasedatenJson and Dateiname are overwritten below, so the JSON
				// records the marker as it was read from the database.
				var jsongeschrieben = JsonConvert.SerializeObject(marker);
				var guid = Guid.NewGuid();
				string dateiname;

				if (String.IsNullOrEmpty(marker.Dateiname))
					dateiname = "Temp\\TempSignUbergabe" + cnt.ToString() + "_" + guid.ToString() + ".pdf";
				else
					dateiname = "Temp\\TempSignUbergabe" + cnt.ToString() + "_" + guid.ToString() + "_" + marker.Dateiname;

				// create temporary pdf
				_clientResolver.Client.FileRenderer.CreateBinaryFile(dateiname, marker.Unterschrift);

				// Replace swaps every ".pdf" occurrence, so the BMP name mirrors the PDF name, and
				// this BMP name is what the marker carries into MergeMarkerUnterschriften.
				dateiname = dateiname.Replace(".pdf", ".bmp"); // neuer Dateiname
				marker.BasedatenJson = jsongeschrieben;
				marker.Dateiname = dateiname;

				// Removes a leftover file of the same name before rendering.
				if (System.IO.File.Exists(dateiname))
					System.IO.File.Delete(dateiname);

				// save as BMP! NIE andere Bildformate mehr nehmen!
				Spire.Pdf.PdfDocument pdf = new Spire.Pdf.PdfDocument();
				// Only page 0 is rendered, so a multi-page signature PDF contributes just its
				// first page as the image.
				pdf.LoadFromFile("Temp\\" + dateiname.Replace(".bmp", ".pdf"));
				var image = pdf.SaveAsImage(0);
				image.Save("Temp\\" + dateiname);

				// Releases the bitmap and the PDF document on every iteration instead of holding
				// them until the method ends.
				image.Dispose();
				pdf.Dispose();
				pdf.Close();
				// Records both the BMP and its source PDF so the final loop deletes them.
				tempFiles.Add("Temp\\" + dateiname);
				tempFiles.Add("Temp\\" + dateiname.Replace(".bmp",".pdf"));
			}

			// With markers, the layout template for the journal's own process is looked up first,
			// then the standard layout; SingleOrDefault throws when more than one template
			// matches.
			if (markerAlleZusammen.Count > 0)
			{
				// Reaches the template through its processes (Vorgaenge) that contain this journal
				// and restricts it to the Unterschriften project; only the items' start
				// coordinates are loaded.
				var templateUnterschrift = await _dataAccessService.CreateReadOnlyUnrestrictedQuery<LLTemplate>()
					.Filter(x => x.Vorgaenge.SelectMany(y => y.MontJournals).Any(z => z.MontJournId == montageauftragsjournalId))
					.Filter(LLTemplate.Filter.ForLLProject(LLTemplate.Template.Unterschriften))
					.Select(x => new
					{
						items = x.LLTemplateItems.Select(y => new
						{
							y.StartX,
							y.StartY
						})
					}).SingleOrDefaultAsync();

				// If the journal's process has no template, falls back to the
				// UnterschriftenStandard project, read the same way.
				if (templateUnterschrift == null)
				{
					templateUnterschrift = await _dataAccessService.CreateReadOnlyUnrestrictedQuery<LLTemplate>()
						.Filter(LLTemplate.Filter.ForLLProject(LLTemplate.Template.UnterschriftenStandard))
						.Select(x => new
						{
							items = x.LLTemplateItems.Select(y => new
							{
								y.StartX,
								y.StartY
							})
						}).SingleOrDefaultAsync();
				}

				string localPfad;
				// With vomMonteur, the path comes from the order's pupil customer; otherwise it
				// depends on the journal's process type.
				if (vomMonteur)
				{
					// Only orders whose client is a pupil qualify; KundeJahrgang is "-" and
					// UnterAdresse is null whenever the client address has no pupil record.
					var montageauftrag = await _dataAccessService.CreateReadOnlyUnrestrictedQuery<Montageauftrag>()
						.Filter(x => x.Auftrag.HatAuftraggeberAlsSchueler)
						.Filter(x => x.Montageauftragsjournals.Any(y => y.MontJournId == montageauftragsjournalId))
						.Select(x => new
						{
							KundeJahrgang = x.Auftrag != (Auftrag)null && x.Auftrag.FkAuftraggeberNavigation != (Adresse)null && x.Auftrag.FkAuftraggeberNavigation.Schueler != (Schueler)null
								? x.Auftrag.FkAuftraggeberNavigation.FkSchuelerNavigation.Jahrgang
								: "-",
							UnterAdresse = x.Auftrag != (Auftrag)null && x.Auftrag.FkAuftraggeberNavigation != (Adresse)null && x.Auftrag.FkAuftraggeberNavigation.Schueler != (Schueler)null
								? x.Auftrag.FkAuftraggeberNavigation.Schueler.FkUnterAdresse
								: (int?)null
						})
						.SingleOrDefaultAsync();

					// A pupil folder is used only when an order was found, ist3Jahresabgang is
					// false for the Jahrgang and a sub-address exists; otherwise the generic
					// folder is used.
					if (montageauftrag != null
						&& !ist3Jahresabgang(montageauftrag.KundeJahrgang)
						&& montageauftrag.UnterAdresse != null)
					{
						// Left-pads the sub-address to five digits: 123 gives "00123" and the path
						// "Schulen/00/00123". Longer values make newStrLength negative and skip
						// the loop, e.g. 123456 gives "Schulen/12/123456".
						string strUnterAdresse = montageauftrag.UnterAdresse.ToString();
						int newStrLength = 5 - strUnterAdresse.Length;
						for (int i = 0; i < newStrLength; i++)
						{
							strUnterAdresse = '0' + strUnterAdresse;
						}

						localPfad = "Schulen/" + strUnterAdresse.Substring(0, 2) + "/" + strUnterAdresse;
					}
					else
					{
						localPfad = "Montageauftraege_Unterschriften";
					}
				}
				else
				{
					localPfad = "Unterschrift/Uebergane2023_2024"; // für alle MA-Journals ist das der richtige Pfad
					if (montJourn.Vorgangsart == (int)DboMontageauftragsart.MA) // bei MA ist der SA einfach mal null... und wird nicht geprüft.
					{
						// Only the first marker's LLProject is set to "Montageauftrag"; the other
						// markers keep their own values.
						markerAlleZusammen[0].LLProject = "Montageauftrag";
					}
					else
					{
						// For non-MA journals, an SA journal with a non-empty technik value
						// switches to a technik-specific folder; any other type keeps the default
						// path.
						var technik = TechnikVonFtlFreigabe(montJourn.FkTechnik);
						// falls eine Übergabe und Technik ist vorhanden dann den Pfad anpassen
						if (montJourn.Vorgangsart == (int)DboMontageauftragsart.SA && technik != "")
						{
							localPfad = "Unterschrift/Uebergabe_" + technik;
						}
					}
				}

				// Hands the template coordinates, the rendered markers and the chosen path to the
				// FileRenderer; its result supplies the Base64 PDF, the file name and the JSON
				// used for the returned DTO.
				result = _clientResolver.Client.FileRenderer.MergeMarkerUnterschriften(templateUnterschrift.items, markerAlleZusammen, localPfad);
			}
			else
			{
				// Without markers, looks for items already stored in server media, i.e. rows with
				// a ServerFileId; the query is only built here and runs at AnyAsync.
				var knownFiles = _dataAccessService.CreateReadOnlyUnrestrictedQuery<MontJournBase64Items>()
					.Filter(x => x.FkMontJourn == montageauftragsjournalId && x.ServerFileId != null)
					.Select(x => new
					{
						ServerFileId = x.ServerFileId.Value,
						x.ServerFileName,
					});

				if (await knownFiles.AnyAsync()) // diese Unterschrift ist seit 2023 in Servermedia gepingt, für dieses MAJ das auslesen.
				{
					// Only the first such item is used. DownloadToFile yields the local JSON path,
					// and the code expects a PDF with the same name but a .pdf extension next to
					// it.
					var knownFile = await knownFiles.FirstAsync();
					var jsondigitaleUnterschrift = _clientResolver.ClientForTenant(Client.CurrentUser.Tenant).SERVERMEDIA(ServerMediaFileType.Unterschrift).DownloadToFile(knownFile.ServerFileName);
					var unterschriftskonstruktJsonString = File.ReadAllText(jsondigitaleUnterschrift);

					// An older file at the target is deleted first, because File.Move without
					// overwrite throws when the destination exists.
					var localFile = $"uploads/unterschrift_{montageauftragsjournalId}.pdf";
					if (File.Exists(localFile))
						File.Delete(localFile);

					// The PDF is moved to uploads and the downloaded JSON is deleted; the JSON
					// text read above goes back as JsonForPdfString.
					File.Move(jsondigitaleUnterschrift.Replace(".json", ".pdf"), localFile);
					File.Delete(jsondigitaleUnterschrift);

					var pdfData = File.ReadAllBytes(localFile);

					result = new Base64EncodedPdfFileWithName
					{
						Base64EncodedPdfFile = Convert.ToBase64String(pdfData),
						FileName = $"unterschrift_{montageauftragsjournalId}.pdf",
						JsonForPdfString = unterschriftskonstruktJsonString
					};
				}
				else
				{
					// alte Unterschriften anzeigen.
					var allUnterschriftItems = await _dataAccessService.CreateReadOnlyUnrestrictedQuery<MontJournBase64Items>()
						.Join(_dataAccessService.CreateReadOnlyUnrestrictedQuery<LLTemplate>(),
							one => one.FkTemplate,
							two => two.LLTemplateId,
							(one, two) => new { MontJournBase64Items = one, LLTemplate = two })
						.Where(x =>
							x.MontJournBase64Items.FkMontJourn == montageauftragsjournalId
							&& (x.MontJournBase64Items.LLProject == (
									x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.Montageauftrag ?
										"Montageauftrag" :
										x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.Servicemeldung || x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.ServicemeldungV2 || x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.ServicemeldungUC ?
												"Servicemeldung" :
												"NONE")
							  || (montJourn.Vorgangsart == (int)DboMontageauftragsart.MA && montJourn.Montageauftragsnummer.StartsWith("S") && x.MontJournBase64Items.LLProject == "Montageauftrag")
							  || (montJourn.Vorgangsart == (int)DboMontageauftragsart.MA && montJourn.Montageauftragsnummer == "<NULL>" && x.MontJournBase64Items.LLProject == "Montageauftrag")))
						.GroupBy(x => x.LLTemplate.Bezeichnung)
						.Select(x => new
						{
							Grouping = x.Key,
							Items = x.OrderByDescending(y => y.MontJournBase64Items.InsDateTime)
								.Select(y => y.MontJournBase64Items.ItemLargeObject)
						})
						.ToListAsync();

					// Legacy path: items passing the same template filter are grouped by template
					// name, and only the newest item of each group (by InsDateTime) is merged;
					// with no groups the result stays null.
					if (allUnterschriftItems.Count > 0)
					{
						var itemsToMerge = new List<byte[]>();
						foreach (var unterschriftItems in allUnterschriftItems)
						{
							itemsToMerge.Add(unterschriftItems.Items.First());
						}

						// _merger combines the selected byte arrays into one stream whose bytes
						// become the Base64 result; no JSON string is set on this path.
						var pdfStream = await _merger.MergeAsync(itemsToMerge);

						result = new Base64EncodedPdfFileWithName
						{
							Base64EncodedPdfFile = Convert.ToBase64String(pdfStream.GetBytes()),
							FileName = $"unterschrift_{montageauftragsjournalId}.pdf",
						};
					}
				}
			}

			// am Ende alle bmp temp. Files löschen...
			foreach (var tempFile in tempFiles)
			{
				// Deletes each recorded temp file and skips those already gone; this runs on every
				// path that did not throw.
				if (System.IO.File.Exists(tempFile))
					System.IO.File.Delete(tempFile);
			}

			// Copies the Base64 data, file name and JSON string into the result DTO, or returns
			// null when nothing was produced.
			return result == null ? null : new DtoMobilerMonteurAuftragUnterschriftenPdfResult(result.Base64EncodedPdfFile, result.FileName, result.JsonForPdfString);
		}

		/// <summary>
		/// Variant that can take caller-supplied markers. A null nurdieMarker means loading from
		/// the database as above, and an empty list returns null at once. A non-empty list is
		/// copied, but its marker objects are the caller's own, so their BasedatenJson and
		/// Dateiname are changed.
		/// </summary>
		public async Task<DtoMobilerMonteurAuftragUnterschriftenPdfResult> ReadAuftragUnterschriftenAlsPdf_Marker(int montageauftragsjournalId, IList<MarkerUnterschriftenZusammen> nurdieMarker, bool vomMonteur, bool keinPdf)
		{
			var montJourn = await _dataAccessService.GetByIdOrDefaultAsync(new MontJourn.PK(montageauftragsjournalId));
			if (montJourn == null)
			{
				throw new Exception("Invalid MontJourn.Id");
			}

			var loggedMonteurId = Client.CurrentUser.BenutzerInfo.FkImportSchnittstelle ?? Client.CurrentUser.BenutzerInfo.UserId;
			if (montJourn.FkMonteur != loggedMonteurId && montJourn.FkMonteurInternerDienstleister != loggedMonteurId)
			{
				throw new Exception("Monteur-ID dieses Montageauftrages gehört nicht zu angemelden Monteur");
			}

			var markerAlleZusammen = new List<MarkerUnterschriftenZusammen>();

			if (nurdieMarker != null)
			{
				if (nurdieMarker.Count > 0)
				{
					markerAlleZusammen = nurdieMarker.ToList();
				}
				else
				{
					return null;
				}
			}
			else
			{
				// Unlike the method above, Dateiname keeps the full ItemDateiname, though the temp
				// name built below does not use it.
				markerAlleZusammen = await _dataAccessService.CreateReadOnlyUnrestrictedQuery<MontJournBase64Items>()
					.Join(_dataAccessService.CreateReadOnlyUnrestrictedQuery<LLTemplate>(),
						one => one.FkTemplate,
						two => two.LLTemplateId,
						(one, two) => new { MontJournBase64Items = one, LLTemplate = two })
					.Where(x =>
						x.MontJournBase64Items.FkMontJourn == montageauftragsjournalId
						&& (x.MontJournBase64Items.LLProject == (
								x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.Montageauftrag ?
									"Montageauftrag" :
									x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.Servicemeldung || x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.ServicemeldungV2 || x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.ServicemeldungUC ?
											"Servicemeldung" :
											"NONE")
						  || (montJourn.Vorgangsart == (int)DboMontageauftragsart.MA && montJourn.Montageauftragsnummer.StartsWith("S") && x.MontJournBase64Items.LLProject == "Montageauftrag")
						  || (montJourn.Vorgangsart == (int)DboMontageauftragsart.MA && montJourn.Montageauftragsnummer == "<NULL>" && x.MontJournBase64Items.LLProject == "Montageauftrag")))
					.ToListAsync(x => new MarkerUnterschriftenZusammen()
					{
						MontJournId = x.MontJournBase64Items.FkMontJourn,
						Unterschrift = x.MontJournBase64Items.ItemLargeObject,
						Zeitpunkt = x.MontJournBase64Items.InsDateTime.HasValue ? x.MontJournBase64Items.InsDateTime.Value : DateTime.Now,
						Name = x.MontJournBase64Items.ItemBeschreibung.Split("'")[3].Replace("_ ", " "),
						LLProject = x.MontJournBase64Items.LLProject,
						Dateiname = x.MontJournBase64Items.ItemDateiname,
					});
			}

			Base64EncodedPdfFileWithName result = null;

			// alle PDFs als BMP speichern...
			List<string> tempFiles = new List<string>();
			int cnt = 0;
			foreach (var marker in markerAlleZusammen)
			{
				cnt += 1;
				var jsongeschrieben = JsonConvert.SerializeObject(marker);
				var guid = Guid.NewGuid();
				// Temp names here never include the marker's own file name, e.g. the first marker
				// becomes "Temp\\TempSignUbergabe1_<guid>.pdf".
				string dateiname = "Temp\\TempSignUbergabe" + cnt.ToString() + "_" + guid.ToString() + ".pdf";
				_clientResolver.Client.FileRenderer.CreateBinaryFile(dateiname, marker.Unterschrift);
				dateiname = dateiname.Replace(".pdf", ".bmp"); // neuer Dateiname
				marker.BasedatenJson = jsongeschrieben;
				marker.Dateiname = dateiname;

				if (System.IO.File.Exists(dateiname))
					System.IO.File.Delete(dateiname);

				// save als BMP! NIE andere Bildformate mehr nehmen!
				Spire.Pdf.PdfDocument pdf = new Spire.Pdf.PdfDocument();
				pdf.LoadFromFile("Temp\\" + dateiname.Replace(".bmp", ".pdf"));
				var image = pdf.SaveAsImage(0);
				image.Save("Temp\\" + dateiname);
				image.Dispose();
				pdf.Dispose();
				pdf.Close();
				tempFiles.Add("Temp\\" + dateiname);
				tempFiles.Add("Temp\\" + dateiname.Replace(".bmp", ".pdf"));
			}

			if (markerAlleZusammen.Count > 0)
			{
				var templateUnterschrift = await _dataAccessService.CreateReadOnlyUnrestrictedQuery<LLTemplate>()
					.Filter(x => x.Vorgaenge.SelectMany(y => y.MontJournals).Any(z => z.MontJournId == montageauftragsjournalId))
					.Filter(LLTemplate.Filter.ForLLProject(LLTemplate.Template.Unterschriften))
					.Select(x => new
					{
						items = x.LLTemplateItems.Select(y => new
						{
							y.StartX,
							y.StartY
						})
					}).SingleOrDefaultAsync();

				if (templateUnterschrift == null)
				{
					templateUnterschrift = await _dataAccessService.CreateReadOnlyUnrestrictedQuery<LLTemplate>()
						.Filter(LLTemplate.Filter.ForLLProject(LLTemplate.Template.UnterschriftenStandard))
						.Select(x => new
						{
							items = x.LLTemplateItems.Select(y => new
							{
								y.StartX,
								y.StartY
							})
						}).SingleOrDefaultAsync();
				}

				// This variant always passes the fixed "Marker" path to the merge.
				string localPfad = "Marker";

				result = _clientResolver.Client.FileRenderer.MergeMarkerUnterschriften(templateUnterschrift.items, markerAlleZusammen, localPfad);
			}
			else
			{
				var knownFiles = _dataAccessService.CreateReadOnlyUnrestrictedQuery<MontJournBase64Items>()
					.Filter(x => x.FkMontJourn == montageauftragsjournalId && x.ServerFileId != null)
					.Select(x => new
					{
						ServerFileId = x.ServerFileId.Value,
						x.ServerFileName,
					});

				// keinPdf matters only when there are no markers: when it is true, neither server
				// media nor legacy items are read and the method returns null.
				if (keinPdf == false)
				{
					// Same server-media and legacy fallbacks as in
					// ReadAuftragUnterschriftenAlsPdf.
					if (await knownFiles.AnyAsync()) // diese Unterschrift ist seit 2023 in Servermedia gepingt, für dieses MAJ das auslesen.
					{
						var knownFile = await knownFiles.FirstAsync();
						var jsondigitaleUnterschrift = _clientResolver.ClientForTenant(Client.CurrentUser.Tenant).SERVERMEDIA(ServerMediaFileType.Unterschrift).DownloadToFile(knownFile.ServerFileName);
						var unterschriftskonstruktJsonString = File.ReadAllText(jsondigitaleUnterschrift);

						var localFile = $"uploads/unterschrift_{montageauftragsjournalId}.pdf";
						if (File.Exists(localFile))
							File.Delete(localFile);

						File.Move(jsondigitaleUnterschrift.Replace(".json", ".pdf"), localFile);
						File.Delete(jsondigitaleUnterschrift);

						var pdfData = File.ReadAllBytes(localFile);

						result = new Base64EncodedPdfFileWithName
						{
							Base64EncodedPdfFile = Convert.ToBase64String(pdfData),
							FileName = $"unterschrift_{montageauftragsjournalId}.pdf",
							JsonForPdfString = unterschriftskonstruktJsonString
						};
					}
					else
					{
						// alte Unterschriften anzeigen.
						var allUnterschriftItems = await _dataAccessService.CreateReadOnlyUnrestrictedQuery<MontJournBase64Items>()
							.Join(_dataAccessService.CreateReadOnlyUnrestrictedQuery<LLTemplate>(),
								one => one.FkTemplate,
								two => two.LLTemplateId,
								(one, two) => new { MontJournBase64Items = one, LLTemplate = two })
							.Where(x =>
								x.MontJournBase64Items.FkMontJourn == montageauftragsjournalId
								&& (x.MontJournBase64Items.LLProject == (
										x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.Montageauftrag ?
											"Montageauftrag" :
											x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.Servicemeldung || x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.ServicemeldungV2 || x.LLTemplate.AdFkBranch == (int)LLTemplate.Type.ServicemeldungUC ?
													"Servicemeldung" :
													"NONE")
								  || (montJourn.Vorgangsart == (int)DboMontageauftragsart.MA && montJourn.Montageauftragsnummer.StartsWith("S") && x.MontJournBase64Items.LLProject == "Montageauftrag")
								  || (montJourn.Vorgangsart == (int)DboMontageauftragsart.MA && montJourn.Montageauftragsnummer == "<NULL>" && x.MontJournBase64Items.LLProject == "Montageauftrag")))
							.GroupBy(x => x.LLTemplate.Bezeichnung)
							.Select(x => new
							{
								Grouping = x.Key,
								Items = x.OrderByDescending(y => y.MontJournBase64Items.InsDateTime)
									.Select(y => y.MontJournBase64Items.ItemLargeObject)
							})
							.ToListAsync();

						if (allUnterschriftItems.Count > 0)
						{
							var itemsToMerge = new List<byte[]>();
							foreach (var unterschriftItems in allUnterschriftItems)
							{
								itemsToMerge.Add(unterschriftItems.Items.First());
							}

							var pdfStream = await _merger.MergeAsync(itemsToMerge);

							result = new Base64EncodedPdfFileWithName
							{
								Base64EncodedPdfFile = Convert.ToBase64String(pdfStream.GetBytes()),
								FileName = $"unterschrift_{montageauftragsjournalId}.pdf",
							};
						}
					}
				}
			}

			// am Ende alle bmp temp. Files löschen...
			foreach (var tempFile in tempFiles)
			{
				if (System.IO.File.Exists(tempFile))
					System.IO.File.Delete(tempFile);
			}

			var dto = result == null ? null : new DtoMobilerMonteurAuftragUnterschriftenPdfResult(result.Base64EncodedPdfFile, result.FileName, result.JsonForPdfString);

			return dto;
		}

		/// <summary>
		/// After the same existence and ownership checks, returns only the JSON text of the
		/// journal's first server-media signature file, or null when no item has a ServerFileId.
		/// </summary>
		public async Task<string> ReadAuftragUnterschriftenJsonStringVomServermediaAsync(int montageauftragsjournalId)
		{
			var montJourn = await _dataAccessService.GetByIdOrDefaultAsync(new MontJourn.PK(montageauftragsjournalId));
			if (montJourn == null)
			{
				throw new Exception("Invalid MontJourn.Id");
			}

			var loggedMonteurId = Client.CurrentUser.BenutzerInfo.FkImportSchnittstelle ?? Client.CurrentUser.BenutzerInfo.UserId;
			if (montJourn.FkMonteur != loggedMonteurId && montJourn.FkMonteurInternerDienstleister != loggedMonteurId)
			{
				throw new Exception("Monteur-ID dieses Montageauftrages gehört nicht zu angemelden Monteur");
			}

			var knownFiles = _dataAccessService.CreateReadOnlyUnrestrictedQuery<MontJournBase64Items>()
				.Filter(x => x.FkMontJourn == montageauftragsjournalId && x.ServerFileId != null)
				.Select(x => new
				{
					ServerFileId = x.ServerFileId.Value,
					x.ServerFileName,
				});

			if (await knownFiles.AnyAsync()) // diese Unterschrift ist seit 2023 in Servermedia gepingt, für dieses MAJ das auslesen.
			{
				var knownFile = await knownFiles.FirstAsync();
				// DownloadToFile uses the current tenant's client and yields a local path whose
				// content is read as text.
				var jsondigitaleUnterschrift = _clientResolver.ClientForTenant(Client.CurrentUser.Tenant).SERVERMEDIA(ServerMediaFileType.Unterschrift).DownloadToFile(knownFile.ServerFileName);
				var unterschriftskonstruktJsonString = File.ReadAllText(jsondigitaleUnterschrift);
				return unterschriftskonstruktJsonString;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Hashes the text's ASCII bytes with MD5; Encoding.ASCII encodes characters outside ASCII as
	/// '?', so different non-ASCII texts can give the same digest.
	/// </summary>
	public static class Md5Helper
	{
		public static String MD5Hash(String text)
		{
			MD5 md5 = MD5.Create();

			//compute hash from the bytes of text
			md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(text));

			//get hash result after compute it
			byte[] result = md5.Hash;

			StringBuilder strBuilder = new StringBuilder();
			// x2 pads with a leading zero, so 10 gives "0a" and 255 gives "ff", and the 16 digest
			// bytes always give 32 characters.
			for (int i = 0; i < result.Length; i++)
			{
				//change it into 2 hexadecimal digits
				//for each byte
				strBuilder.Append(result[i].ToString("x2"));
			}

			return strBuilder.ToString();
		}
	}
}
