/*
 * Configures the AutoMapper maps that turn montage journal entities into the DTOs of the
 * montage-order print. It covers the order itself, its positions, its appointment, the booked
 * working hours and the address DTO via MapAdresse. InternalConfigureMapper adds all of these maps
 * to the configuration expression it receives. The constructor only forwards its dependencies to
 * DruckService.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.DatabaseContext;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Entities.MontAuftragsages;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Helper;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;
using Alvedor.Api.Service.ejm;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Druck;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

internal class MobilerMonteurDruckService(RemoteDatabaseContext dbContext, IMapper mapper, INummernService nummerService, IUserContext userContext)
	: DruckService(dbContext, mapper, nummerService, userContext), IMobilerMonteurDruckService
{
	/// <summary>
	/// AutoMapper resolves maps between registered types when the configuration is built, so the
	/// order of the CreateMap calls does not matter.
	/// </summary>
	protected override void InternalConfigureMapper(IMapperConfigurationExpression cfg)
	{
		cfg.MapAdresse<DtoAdresseDetails>(false);

		// The ignored members are left at their defaults by this map: the address objects and
		// their Kuerzel (except AdresseKuerzel), both signatures and the four Zeitpunkt fields.
		// AuftragsDatum takes the appointment's TerminVon and falls back to CreateDate when
		// TerminVon is null. Kategorie and WartungsAnlagenNr become empty strings instead of null.
		cfg.CreateMap<MontJourn, DtoMontageauftrag>()
		.ForMember(d => d.Adresse, opt => opt.Ignore())
		.ForMember(d => d.AdresseKuerzel, opt => opt.MapFrom(m => m.AdrNrGes))
		.ForMember(d => d.VorgangsArt, opt => opt.MapFrom(m => m.Vorgangsart))
		.ForMember(d => d.RechnungAdresse, opt => opt.Ignore())
		.ForMember(d => d.RechnungAdresseKuerzel, opt => opt.Ignore())
		.ForMember(d => d.ProjektAdresse, opt => opt.Ignore())
		.ForMember(d => d.ProjektAdresseKuerzel, opt => opt.Ignore())
		.ForMember(d => d.BauherrAdresse, opt => opt.Ignore())
		.ForMember(d => d.BauherrAdresseKuerzel, opt => opt.Ignore())
		.ForMember(d => d.Montageauftragsnummer, opt => opt.MapFrom(m => m.Montageauftragsnummer))
		.ForMember(d => d.ExterneAuftragNr, opt => opt.MapFrom(m => m.ExtAuftragsNummer))

		.ForMember(d => d.AuftragsDatum, opt => opt.MapFrom(m => m.MontStrgTermin.TerminVon.GetValueOrDefault(m.CreateDate.Value)))
		.ForMember(d => d.Termin, opt => opt.MapFrom(m => m.MontStrgTermin))
		.ForMember(d => d.Kategorie, opt => opt.MapFrom(m => m.Kategorie == null ? string.Empty : m.Kategorie.KategorieBez))

		.ForMember(d => d.InfoFuerMonteur, opt => opt.MapFrom(m => m.InfoFuerMonteur))
		.ForMember(d => d.Sachbearbeiter, opt => opt.MapFrom(m => m.Betreff))
		.ForMember(d => d.AuszufuehrendeArbeiten, opt => opt.MapFrom(m => m.Betreff))
		.ForMember(d => d.AusgefuehrteArbeiten, opt => opt.MapFrom(m => m.AuftrAusgefArb))
		.ForMember(d => d.Vortext, opt => opt.MapFrom(m => m.Bemerkung))
		.ForMember(d => d.ArbeitenErledigt, opt => opt.MapFrom(m => m.AuftrErledigt))
		.ForMember(d => d.NichtErledigtWeil, opt => opt.MapFrom(m => m.AuftrErledigtZusatz))
		.ForMember(d => d.Unterzeichner, opt => opt.MapFrom(m => m.Unterzeichner))
		.ForMember(d => d.UnterschriftKunde, opt => opt.Ignore())
		.ForMember(d => d.UnterschriftMonteur, opt => opt.Ignore())
		.ForMember(d => d.VorgangsNr, opt => opt.MapFrom(m => m.VorgangsNr))
		.ForMember(d => d.ProjBezeichnung, opt => opt.MapFrom(m => m.AuftrGebietArt))
		.ForMember(d => d.Auftraggeber, opt => opt.MapFrom(m => m.AuftrGeber))
		.ForMember(d => d.WartungsAnlagenNr, opt => opt.MapFrom(m => m.WAnlagenNr == null ? string.Empty : m.WAnlagenNr))
		.ForMember(d => d.ZugeordneteProjNr, opt => opt.MapFrom(m => m.RegiezuProjekt))
		.ForMember(d => d.Info1, opt => opt.MapFrom(m => m.AuftrAdr1))
		.ForMember(d => d.Info2, opt => opt.MapFrom(m => m.AufttrAdr2))
		.ForMember(d => d.Info3, opt => opt.MapFrom(m => m.AuftrAdr3))
		.ForMember(d => d.ZeitpunktAuftragsannahme, opt => opt.Ignore())
		.ForMember(d => d.ZeitpunktAuftragsabschluss, opt => opt.Ignore())
		.ForMember(d => d.ZeitpunktUnterschriftKunde, opt => opt.Ignore())
		.ForMember(d => d.ZeitpunktUnterschriftMonteur, opt => opt.Ignore());

		// Gesamtpreis is computed, not stored: PosPreis 12.50 with PosMgn 4 gives 50.00. Empty
		// short texts become empty strings, and LVNummer stays unset. PosArt takes PosSaSZ when
		// Positionsart as an int is 1 and PosSaKZ otherwise, and NichtDrucken is true only for
		// DruckenKz 1.
		cfg.CreateMap<MontJournPos, DtoPosition>()
		.ForMember(p => p.Artikelnummer, opt => opt.MapFrom(e => e.PosArtNr))
		.ForMember(p => p.Einzelpreis, opt => opt.MapFrom(e => e.PosPreis))
		.ForMember(p => p.Gesamtpreis, opt => opt.MapFrom(e => e.PosPreis * e.PosMgn))
		.ForMember(p => p.Menge, opt => opt.MapFrom(e => e.PosMgn))
		.ForMember(p => p.Einheit, opt => opt.MapFrom(e => e.PosEinh))
		.ForMember(p => p.Infotext, opt => opt.MapFrom(e => e.PosInfo))
		.ForMember(p => p.Kurztext1, opt => opt.MapFrom(e => string.IsNullOrEmpty(e.PosText1) ? string.Empty : e.PosText1))
		.ForMember(p => p.Kurztext2, opt => opt.MapFrom(e => string.IsNullOrEmpty(e.PosText2) ? string.Empty : e.PosText2))
		.ForMember(p => p.Langtext, opt => opt.MapFrom(e => e.PosLText))
		.ForMember(p => p.LVNummer, opt => opt.Ignore())
		.ForMember(p => p.Positionsnummer, opt => opt.MapFrom(e => e.PosNr))
		.ForMember(p => p.Titel, opt => opt.MapFrom(e => e.PosTitel))
		.ForMember(p => p.Unterpositionsnummer, opt => opt.MapFrom(e => e.PosUNr))
		.ForMember(p => p.PosArt, opt => opt.MapFrom(e => (int)e.Positionsart == 1 ? e.PosSaSZ : e.PosSaKZ))
		.ForMember(p => p.NichtDrucken, opt => opt.MapFrom(e => e.DruckenKz == 1));

		// Only TerminText needs an explicit source. AutoMapper fills the other members by matching
		// equal names.
		cfg.CreateMap<MontStrgTermine, DtoMontageauftragTermin>()
		.ForMember(t => t.TerminText, opt => opt.MapFrom(m => m.Beschreibung));

		// A null PersNr becomes 0. Von and Bis are time strings parsed with TimeSpan.Parse, so
		// "07:30" gives 7 h 30 min, while null or empty gives null. Text that is not a time makes
		// the parse throw FormatException when the map runs in memory. A missing Taetigkeit yields
		// an empty string.
		cfg.CreateMap<MontJournMonteureStunden, DtoArbeitszeit>()
			.ForMember(d => d.PersonalNr, opt => opt.MapFrom(e => e.PersNr.GetValueOrDefault(0)))
			.ForMember(d => d.PersonalName, opt => opt.MapFrom(e => e.PersName))
			.ForMember(d => d.Datum, opt => opt.MapFrom(e => e.Datum))
			.ForMember(b => b.Von, opt => opt.MapFrom(a => a.Von == null || string.IsNullOrEmpty(a.Von) ? (TimeSpan?)null : TimeSpan.Parse(a.Von)))
			.ForMember(b => b.Bis, opt => opt.MapFrom(a => a.Bis == null || string.IsNullOrEmpty(a.Bis) ? (TimeSpan?)null : TimeSpan.Parse(a.Bis)))
			.ForMember(b => b.Lohnart, opt => opt.MapFrom(a => a.Lohnart.LohnArt))
			.ForMember(b => b.LohnartBezeichnung, opt => opt.MapFrom(a => a.Lohnart.Beschriftung))
			.ForMember(b => b.Taetigkeit, opt => opt.MapFrom(a => a.Taetigkeit == null ? string.Empty : a.Taetigkeit.Bezeichnung));
	}
}
