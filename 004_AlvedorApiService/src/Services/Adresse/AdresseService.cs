/*
 * Serves the address screens. The setup call gathers lookups and field labels, and the load
 * methods project address rows to DTO shapes by address code. Each write method first demands a
 * right, then copies DTO fields onto tracked entities and saves through the shared context. Most
 * writes then refresh the text search entry of the address. A new address gets a cleaned and
 * validated alphanumeric part, a following number, and a debit/credit number when none is given.
 * ApplyAsync serves both create and update: it checks field rights and number conflicts and
 * creates places, banks and main contacts as needed.
 */
using System.Text.RegularExpressions;
using System.Transactions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.GeoLocation.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Adresse;

/// <summary>
/// Laden, Anlegen und Ändern von Adressen mit ihren Kontakten und Ansprechpartnern.
/// Neue Adressen bekommen das nächste freie Adresskürzel (alphanumerischer Teil + fortlaufende Nummer),
/// Debitoren und Kreditoren ihre Debit-/Kreditnummer; Orte und Banken werden bei Bedarf angelegt.
/// </summary>
internal class AdresseService : IAdresseService
{
    /// <summary>
    /// Grunddaten key whose content holds the labels of the five user fields as tag pairs.
    /// </summary>
    private const string GrdKeyAdressen = "bnNETAdressen";
    /// <summary>
    /// Grunddaten key whose content holds the background colours of the address types.
    /// </summary>
    private const string GrdKeyAdressartFarben = "bnNETAdressartFarben";
    /// <summary>
    /// Marks an id in a DTO as not set. IdOderNull and ApplyKontakt turn it into null, and
    /// ApplyHauptkontakt turns it into a new contact.
    /// </summary>
    private const int KeineId = -1;

    private readonly ILogger<AdresseService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IRechtService _rechtService;
    private readonly IGrunddatenService _grunddatenService;
    private readonly ICustomConfigurationService _customConfigurationService;
    private readonly IAdresseSuchService _adresseSuchService;
    private readonly IGeoCodingService _geoCodingService;
    private readonly IOrtService _ortService;
    private readonly IBankService _bankService;
    private readonly IDebitKreditNummerService _debitKreditNummerService;
    private readonly IAdresskuerzelFormatService _adresskuerzelFormatService;
    private readonly ITextRechercheService _textRechercheService;

    public AdresseService(ILogger<AdresseService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory,
        IBenutzerContext benutzerContext, IRechtService rechtService, IGrunddatenService grunddatenService,
        ICustomConfigurationService customConfigurationService, IAdresseSuchService adresseSuchService, IGeoCodingService geoCodingService,
        IOrtService ortService, IBankService bankService, IDebitKreditNummerService debitKreditNummerService,
        IAdresskuerzelFormatService adresskuerzelFormatService, ITextRechercheService textRechercheService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _benutzerContext = benutzerContext;
        _rechtService = rechtService;
        _grunddatenService = grunddatenService;
        _customConfigurationService = customConfigurationService;
        _adresseSuchService = adresseSuchService;
        _geoCodingService = geoCodingService;
        _ortService = ortService;
        _bankService = bankService;
        _debitKreditNummerService = debitKreditNummerService;
        _adresskuerzelFormatService = adresskuerzelFormatService;
        _textRechercheService = textRechercheService;
    }

    /// <summary>
    /// Makes no right check. The user field labels come from the Grunddaten, and the other enum
    /// lookups use the enum names through EnumLookup.
    /// </summary>
    public async Task<DtoAdresseSetup> GetSetupAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(GetSetupAsync));

        // The address types are listed by hand rather than through EnumLookup. Only these four
        // types are offered, and their labels differ from the enum names: Intressent appears as
        // Interessent.
        return new DtoAdresseSetup
        {
            AlternativeAdressansicht = await _customConfigurationService.GetCustomAdressDarstellungAsync(),
            ElasticSearchAktiv = _adresseSuchService.IsElasticSearchAdressenAktiv,
            Lookups = new DtoAdresseLookups
            {
                Adressarten = new Dictionary<int, string>
                {
                    { (int)Adressart.Kunde, "Kunde" }, { (int)Adressart.Lieferant, "Lieferant" },
                    { (int)Adressart.Intressent, "Interessent" }, { (int)Adressart.Sonstiges, "Sonstiges" }
                },
                Kontaktarten = EnumLookup<Kontaktart>(),
                KontaktartTypen = EnumLookup<KontaktartTyp>(),
                Sperrvermerk = EnumLookup<Sperrvermerk>(),
                BenutzerfeldBezeichnungen = await LoadBenutzerfeldBezeichnungenAsync(),
                GeoCodingErrorCodes = _geoCodingService.StatusCodesLookup().ToDictionary(s => (int)s.Key, s => s.Value)
            }
        };
    }

    /// <summary>
    /// Delegates to the batch loader with a single code. A null, empty or unknown code gives null
    /// instead of an exception.
    /// </summary>
    public async Task<DtoAdresseDetails> LoadAdressDetailsAsync(string adresskuerzel)
        => (await LoadAdressenDetailsAsync([adresskuerzel])).FirstOrDefault();

    /// <summary>
    /// The details, complete and main-contact loaders differ only in the mapping action they pass
    /// to LoadAdressenAsync. The main-contact variant passes true to MapAdresse.
    /// </summary>
    public Task<IEnumerable<DtoAdresseDetails>> LoadAdressenDetailsAsync(IEnumerable<string> adresskuerzel)
        => LoadAdressenAsync<DtoAdresseDetails>(adresskuerzel, cfg => cfg.MapAdresse<DtoAdresseDetails>());

    public async Task<DtoAdresseKomplett> LoadAdressKomplettAsync(string adresskuerzel)
        => (await LoadAdressenKomplettAsync([adresskuerzel])).FirstOrDefault();

    public Task<IEnumerable<DtoAdresseKomplett>> LoadAdressenKomplettAsync(IEnumerable<string> adresskuerzel)
        => LoadAdressenAsync<DtoAdresseKomplett>(adresskuerzel, cfg => cfg.MapAdresseKomplett());

    public Task<IEnumerable<DtoAdresseHauptkontakte>> LoadAdressenHauptkontakteAsync(IEnumerable<string> adresskuerzel)
        => LoadAdressenAsync<DtoAdresseHauptkontakte>(adresskuerzel, cfg => cfg.MapAdresse<DtoAdresseHauptkontakte>(true));

    public async Task<string> AddAdresseAsync(DtoAdresseNeuanlage adresse)
    {
        _logger.LogTrace("{Method} ({@adresse})", nameof(AddAdresseAsync), adresse);
        // The right check comes before anything is read or written.
        await _rechtService.EnsureZugriffAsync(Recht.Adressverwaltung, RechtLevel.Schreiben);

        // The requested alphanumeric part is cleaned first and only then validated, so validation
        // sees the form that will be stored.
        var alphaTeil = _adresskuerzelFormatService.GetCleanedAdressKuerzel(adresse.AdressKuerzelAlphaTeil);
        _adresskuerzelFormatService.ValidateNewAdresskuerzel(alphaTeil);

        // The context's value for this alphanumeric part, or 0 when it returns null, is increased
        // by one and cast to short. For the part "AB", null gives 1 and the code "AB1"; 41 gives
        // 42 and the code "AB42".
        var nummer = (short)((await _ctx.GetNextNumerischenTeilAdresskuerzelAsync(alphaTeil) ?? 0) + 1);
        var entity = new AdrAdressen
        {
            AdrNrA = alphaTeil,
            AdrNrN = nummer,
            AdrNrGes = alphaTeil + nummer,
            UserErfasst = _benutzerContext.Anmeldekuerzel,
            DatumErfasst = DateTime.Now
        };

        // A one-off mapping copies the new-address DTO into a details DTO, so the create and
        // update paths share ApplyAsync. The generated code is then written over whatever the
        // mapping produced.
        var details = _mapperConfigurationFactory.Create(cfg => cfg.CreateMap<DtoAdresseNeuanlage, DtoAdresseDetails>()).CreateMapper().Map<DtoAdresseDetails>(adresse);
        details.AdrNrGes = entity.AdrNrGes;
        // Null or 0 means no number was given, so the service supplies one for the new code and
        // the address type. A number that was given is kept and checked in ApplyAsync.
        if (details.DebitKreditNr is null or 0)
        {
            details.DebitKreditNr = await _debitKreditNummerService.GetDebitKreditNummer(entity.AdrNrGes, adresse.Adressart);
        }

        _ctx.AdrAdressen.Add(entity);
        // neu: true relaxes the field rights: the block right is demanded only for a non-neutral
        // Sperrvermerk, and the debit right is never demanded. Main contacts created in ApplyAsync
        // are saved in the same SaveChangesAsync call as the address.
        await ApplyAsync(entity, details, neu: true);
        await _ctx.SaveChangesAsync();
        // Runs only after the save, so if it throws, the address is already stored.
        await _textRechercheService.UpdateTextRechercheAsync(entity.AdrNrGes);

        return entity.AdrNrGes;
    }

    public async Task SaveAdresseAsync(DtoAdresseDetails adresse)
    {
        _logger.LogTrace("{Method} ({@adresse})", nameof(SaveAdresseAsync), adresse);
        await _rechtService.EnsureZugriffAsync(Recht.Adressverwaltung, RechtLevel.Schreiben);

        // An unknown code throws AlvedorDataException before anything is changed.
        var entity = await LoadEntityAsync(adresse.AdrNrGes);
        await ApplyAsync(entity, adresse, neu: false);
        // The change user and time are set only after ApplyAsync succeeds. A missing right or a
        // taken debit/credit number throws first and leaves them unchanged.
        entity.UserAenderung = _benutzerContext.Anmeldekuerzel;
        entity.DatumAenderung = DateTime.Now;

        await _ctx.SaveChangesAsync();
        await _textRechercheService.UpdateTextRechercheAsync(entity.AdrNrGes);
    }

    public async Task<int> AddKontaktAsync(DtoKontakt dtoKontakt, string adresskuerzel)
    {
        _logger.LogTrace("{Method} ({@kontakt}, {adresskuerzel})", nameof(AddKontaktAsync), dtoKontakt, adresskuerzel);
        await _rechtService.EnsureZugriffAsync(Recht.Adressverwaltung, RechtLevel.Schreiben);
        // Loaded only so that an unknown address throws AlvedorDataException; the entity itself is
        // not used.
        await LoadEntityAsync(adresskuerzel);

        var kontakt = new AdrKontakte { AdrNrGes = adresskuerzel };
        ApplyKontakt(kontakt, dtoKontakt);
        _ctx.AdrKontakte.Add(kontakt);
        await _ctx.SaveChangesAsync();
        await _textRechercheService.UpdateTextRechercheAsync(adresskuerzel);

        // KontaktId is read after SaveChangesAsync, because the save fills it in for the new row.
        return kontakt.KontaktId;
    }

    public async Task<int> SaveKontaktAsync(DtoKontakt kontakt)
    {
        _logger.LogTrace("{Method} ({@kontakt})", nameof(SaveKontaktAsync), kontakt);
        await _rechtService.EnsureZugriffAsync(Recht.Adressverwaltung, RechtLevel.Schreiben);

        // The lookup is by id only, so the contact may belong to any address. The text search is
        // refreshed for the address stored on the contact, since ApplyKontakt never changes
        // AdrNrGes.
        var entity = await _ctx.AdrKontakte.FirstOrDefaultAsync(k => k.KontaktId == kontakt.KontaktId)
                     ?? throw new AlvedorDataException($"Der Kontakt {kontakt.KontaktId} wurde nicht gefunden.");
        ApplyKontakt(entity, kontakt);
        await _ctx.SaveChangesAsync();
        await _textRechercheService.UpdateTextRechercheAsync(entity.AdrNrGes);

        return entity.KontaktId;
    }

    public async Task RemoveKontaktAsync(int kontaktId, CommittableTransaction transaction = null)
    {
        _logger.LogTrace("{Method} ({kontaktId})", nameof(RemoveKontaktAsync), kontaktId);
        await _rechtService.EnsureZugriffAsync(Recht.Adressverwaltung, RechtLevel.Loeschen);

        var kontakt = await _ctx.AdrKontakte.FirstOrDefaultAsync(k => k.KontaktId == kontaktId)
                      ?? throw new AlvedorDataException($"Der Kontakt {kontaktId} wurde nicht gefunden.");

        // Ein Hauptkontakt der Adresse wird dort ausgetragen.
        var adresse = await _ctx.AdrAdressen.FirstOrDefaultAsync(a => a.AdrNrGes == kontakt.AdrNrGes);
        // Each of the three main-contact slots that points at this contact is cleared, so the
        // address no longer refers to the deleted contact. A contact that is not a main contact
        // leaves the address unchanged.
        if (adresse is not null)
        {
            if (adresse.Kontakt1Id == kontaktId) adresse.Kontakt1Id = null;
            if (adresse.Kontakt2Id == kontaktId) adresse.Kontakt2Id = null;
            if (adresse.Kontakt3Id == kontaktId) adresse.Kontakt3Id = null;
        }

        _ctx.AdrKontakte.Remove(kontakt);
        // When the caller passes a transaction, no transaction is opened here. Otherwise a
        // serializable transaction wraps the save and is committed only after SaveChangesAsync
        // returns.
        using var eigeneTransaktion = transaction is null ? _ctx.OpenSerializableTransaction() : null;
        await _ctx.SaveChangesAsync();
        eigeneTransaktion?.Commit();
        // Uses the AdrNrGes read before removal and runs after the commit.
        await _textRechercheService.UpdateTextRechercheAsync(kontakt.AdrNrGes);
    }

    public async Task<long> AddAnsprechpartenrAsync(DtoAnsprechpartner ansprechpartner, string adresskuerzel)
    {
        _logger.LogTrace("{Method} ({@ansprechpartner}, {adresskuerzel})", nameof(AddAnsprechpartenrAsync), ansprechpartner, adresskuerzel);
        await _rechtService.EnsureZugriffAsync(Recht.Adressverwaltung, RechtLevel.Schreiben);
        // An unknown address throws AlvedorDataException. Unlike contact writes, no text search
        // refresh follows this save.
        await LoadEntityAsync(adresskuerzel);

        var entity = new AdrAnsprechpartner { AdrNrGes = adresskuerzel };
        ApplyAnsprechpartner(entity, ansprechpartner);
        _ctx.AdrAnsprechpartner.Add(entity);
        await _ctx.SaveChangesAsync();

        return entity.AnsprechpartnerId;
    }

    /// <summary>
    /// The int id is widened to long for the batch loader. An unknown id throws
    /// AlvedorDataException, unlike the address loaders, which return null.
    /// </summary>
    public async Task<DtoAnsprechpartner> LoadAnsprechpartnerByIdAsync(int ansprechpartnerId)
        => (await LoadAnsprechpartnerByIdsAsync([ansprechpartnerId])).FirstOrDefault()
           ?? throw new AlvedorDataException($"Der Ansprechpartner {ansprechpartnerId} wurde nicht gefunden.");

    public async Task<IEnumerable<DtoAnsprechpartner>> LoadAnsprechpartnerByIdsAsync(IEnumerable<long> ansprechpartnerIds)
    {
        _logger.LogTrace("{Method} ({ansprechpartnerIds})", nameof(LoadAnsprechpartnerByIdsAsync), ansprechpartnerIds);

        // The ids are materialized into a list, whose Contains becomes an IN condition in the
        // query. Duplicate or unknown ids simply add no rows, and an empty list gives an empty
        // result.
        var ids = ansprechpartnerIds.ToList();
        var mapper = _mapperConfigurationFactory.Create(cfg => cfg.MapAdresseKomplett());
        return await _ctx.AdrAnsprechpartner.Where(a => ids.Contains(a.AnsprechpartnerId)).ProjectTo<DtoAnsprechpartner>(mapper).ToListAsync();
    }

    public async Task SaveAnsprechpartnerAsync(DtoAnsprechpartner ansprechpartner)
    {
        _logger.LogTrace("{Method} ({@ansprechpartner})", nameof(SaveAnsprechpartnerAsync), ansprechpartner);
        await _rechtService.EnsureZugriffAsync(Recht.Adressverwaltung, RechtLevel.Schreiben);

        var entity = await _ctx.AdrAnsprechpartner.FirstOrDefaultAsync(a => a.AnsprechpartnerId == ansprechpartner.AnsprechpartnerId)
                     ?? throw new AlvedorDataException($"Der Ansprechpartner {ansprechpartner.AnsprechpartnerId} wurde nicht gefunden.");
        ApplyAnsprechpartner(entity, ansprechpartner);
        await _ctx.SaveChangesAsync();
    }

    public async Task RemoveAnsprechpartnerAsync(int ansprechpartnerId)
    {
        _logger.LogTrace("{Method} ({ansprechpartnerId})", nameof(RemoveAnsprechpartnerAsync), ansprechpartnerId);
        await _rechtService.EnsureZugriffAsync(Recht.Adressverwaltung, RechtLevel.Loeschen);

        // Kontakte is loaded with Include so the loop below reaches every contact of this person
        // before the removal.
        var entity = await _ctx.AdrAnsprechpartner.Include(a => a.Kontakte).FirstOrDefaultAsync(a => a.AnsprechpartnerId == ansprechpartnerId)
                     ?? throw new AlvedorDataException($"Der Ansprechpartner {ansprechpartnerId} wurde nicht gefunden.");

        // Die Kontakte des Ansprechpartners bleiben als Kontakte der Adresse erhalten.
        foreach (var kontakt in entity.Kontakte)
        {
            kontakt.AnsprechpartnerId = null;
        }

        // Clearing the contacts' references and removing the person are saved together in one
        // SaveChangesAsync call.
        _ctx.AdrAnsprechpartner.Remove(entity);
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// This loader and the two that follow make no right check and return every row.
    /// </summary>
    public async Task<IEnumerable<DtoSelekt>> LoadSelektsAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadSelektsAsync));
        return await _ctx.AdrSelekts.OrderBy(s => s.SelektIndex).ThenBy(s => s.Selekt)
            .Select(s => new DtoSelekt { SelektId = s.SelektId, Selekt = s.Selekt, SelektIndex = s.SelektIndex }).ToListAsync();
    }

    public async Task<IEnumerable<DtoAnrede>> LoadAnredenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadAnredenAsync));
        return await _ctx.AdrAnreden.OrderBy(a => a.Anrede)
            .Select(a => new DtoAnrede { AnredeId = a.AnredeId, Anrede = a.Anrede, BriefAnredeId = a.BriefAnredeId }).ToListAsync();
    }

    public async Task<IEnumerable<DtoBriefanrede>> LoadBriefAnredenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadBriefAnredenAsync));
        return await _ctx.AdrBriefAnreden.OrderBy(a => a.BriefAnrede)
            .Select(a => new DtoBriefanrede { BriefAnredeId = a.BriefAnredeId, Briefanrede = a.BriefAnrede }).ToListAsync();
    }

    /// <summary>
    /// Die Hintergrundfarben je Adressart stehen als VB-Farbwerte (R + G*256 + B*65536), getrennt durch ';', in der Reihenfolge der Adressarten in den Grunddaten.
    /// Ohne Eintrag ist die Farbe weiß.
    /// </summary>
    public async Task<IDictionary<Adressart, int[]>> LoadAdressartHintergrundfarbenRgbAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadAdressartHintergrundfarbenRgbAsync));

        // A missing entry or null content gives an empty string. Its Split yields one empty part,
        // so every type falls back to white.
        var farben = ((await _grunddatenService.LoadAllgemeinAsync(GrdKeyAdressartFarben)).FirstOrDefault()?.GrdInhalt ?? string.Empty).Split(';');
        return new[] { Adressart.Kunde, Adressart.Lieferant, Adressart.Intressent, Adressart.Sonstiges }.ToDictionary(art => art, art =>
        {
            // The enum's numeric value is used as the position in the list, so the stored order
            // must match those values. For example, the part 33023 (255 + 128*256) gives [255,
            // 128, 0]. A part that is not an integer, or a missing position, gives [255, 255,
            // 255].
            var index = (int)art;
            return index < farben.Length && int.TryParse(farben[index].Trim(), out var farbe)
                ? new[] { farbe & 0xFF, (farbe >> 8) & 0xFF, (farbe >> 16) & 0xFF }
                : new[] { 255, 255, 255 };
        });
    }

    private async Task<IEnumerable<T>> LoadAdressenAsync<T>(IEnumerable<string> adresskuerzel, Action<IMapperConfigurationExpression> map) where T : DtoAdresse
    {
        _logger.LogTrace("{Method} ({adresskuerzel})", nameof(LoadAdressenAsync), adresskuerzel);

        // Null and empty codes are dropped and duplicates collapsed. When none are left, no query
        // runs and an empty result is returned. Result order follows the database, not the input,
        // and unknown codes yield no item.
        var kuerzel = adresskuerzel.Where(k => !string.IsNullOrEmpty(k)).Distinct().ToList();
        if (kuerzel.Count == 0)
        {
            return [];
        }

        // ProjectTo builds the SELECT from the mapping, so only the columns the DTO needs are
        // read.
        return await _ctx.AdrAdressen.Where(a => kuerzel.Contains(a.AdrNrGes)).ProjectTo<T>(_mapperConfigurationFactory.Create(map)).ToListAsync();
    }

    /// <summary>
    /// Shared by the write methods as an existence check that throws AlvedorDataException for an
    /// unknown code.
    /// </summary>
    private async Task<AdrAdressen> LoadEntityAsync(string adresskuerzel)
        => await _ctx.AdrAdressen.FirstOrDefaultAsync(a => a.AdrNrGes == adresskuerzel)
           ?? throw new AlvedorDataException($"Die Adresse {adresskuerzel} wurde nicht gefunden.");

    /// <summary>
    /// Übernimmt die Felder der Adresse. Sperrvermerk, Kreditlimit und Debit-/Kreditnummer brauchen ihr eigenes Recht, wenn sie sich ändern;
    /// eine Debit-/Kreditnummer darf keine andere Adresse derselben Art haben.
    /// </summary>
    private async Task ApplyAsync(AdrAdressen entity, DtoAdresseDetails adresse, bool neu)
    {
        // Each right is demanded only when its field changes. On a new address the entity still
        // holds its defaults. So the block right applies only to a non-neutral Sperrvermerk, the
        // credit-limit right to any limit other than the default, and the debit right never.
        await EnsureFeldrechtAsync(entity.Sperrvermerk != adresse.Sperrvermerk && (!neu || adresse.Sperrvermerk != Sperrvermerk.Neutral), Recht.Adressen_Adresssperre);
        await EnsureFeldrechtAsync(entity.KreditLimit != adresse.KreditLimit, Recht.Adressen_Kreditlimit);
        await EnsureFeldrechtAsync(!neu && entity.DebitKreditNr != adresse.DebitKreditNr, Recht.Adressen_Debitoren);

        // A null or 0 number is not checked. For a positive number, a false result from the
        // service throws AlvedorConflictException before any field is copied.
        if (adresse.DebitKreditNr is > 0 && !await _debitKreditNummerService.CheckDebitKreditNummerVergeben(adresse.DebitKreditNr.Value, entity.AdrNrGes, adresse.Adressart))
        {
            throw new AlvedorConflictException($"Die Debit-/Kreditnummer {adresse.DebitKreditNr} ist bereits vergeben.");
        }

        // Every field is copied unconditionally, so a null in the DTO clears the stored value.
        entity.Adressart = adresse.Adressart;
        entity.Name = adresse.Name;
        entity.Vorname = adresse.Vorname;
        entity.Zusatz = adresse.Zusatz;
        entity.Strasse = adresse.Strasse;
        entity.StrassePstf = adresse.StrassePstf;
        entity.DebitKreditNr = adresse.DebitKreditNr;
        entity.Sperrvermerk = adresse.Sperrvermerk;
        entity.SperrvermerkText = adresse.SperrvermerkText;
        entity.UmsatzSteuerId = adresse.UstId;
        entity.EigeneKundenNr = adresse.EigeneKundenNr;
        entity.AbteilungsNr = adresse.Abteilung?.AbtNr;
        entity.Hinweis = adresse.Hinweis;
        entity.IBAN = adresse.Iban;
        entity.Kostenstelle = adresse.Kostenstelle;
        entity.KreditLimit = adresse.KreditLimit;
        entity.MahnSperre = adresse.MahnSperre;
        entity.MwStPflicht = adresse.MwStPflicht;
        entity.BenutzerFeld1 = adresse.BenutzerFeld1;
        entity.BenutzerFeld2 = adresse.BenutzerFeld2;
        entity.BenutzerFeld3 = adresse.BenutzerFeld3;
        entity.BenutzerFeld4 = adresse.BenutzerFeld4;
        entity.BenutzerFeld5 = adresse.BenutzerFeld5;
        entity.Rechnungsmailadresse = adresse.Rechnungsmailadresse;
        // IdOderNull maps null, -1 and 0 to null, so an unset lookup DTO clears the reference.
        entity.AnredeId = IdOderNull(adresse.Anrede?.AnredeId);
        entity.BriefanredeId = IdOderNull(adresse.Briefanrede?.BriefAnredeId);
        entity.Selekt1Id = IdOderNull(adresse.Selekt1?.SelektId);
        entity.Selekt2Id = IdOderNull(adresse.Selekt2?.SelektId);
        // The place and bank services return an id, creating the row when needed. A missing result
        // leaves no reference.
        entity.OrtId = IdOderNull(await _ortService.TryAddOrtAsync(adresse.Ort, OrtTyp.Strasse));
        entity.OrtPstfId = IdOderNull(await _ortService.TryAddOrtAsync(adresse.OrtPstf, OrtTyp.Postfach));
        entity.BankId = IdOderNull(await _bankService.TryAddBankAsync(adresse.Bank));

        // Each slot is replaced by the result of ApplyHauptkontakt. An empty DTO clears the slot
        // without deleting the old contact. The Id is set only for a positive KontaktId, so a
        // contact that is not yet saved keeps its Id null here.
        entity.Kontakt1 = ApplyHauptkontakt(entity, adresse.Hauptkontakt1);
        entity.Kontakt1Id = entity.Kontakt1?.KontaktId is > 0 ? entity.Kontakt1.KontaktId : null;
        entity.Kontakt2 = ApplyHauptkontakt(entity, adresse.Hauptkontakt2);
        entity.Kontakt2Id = entity.Kontakt2?.KontaktId is > 0 ? entity.Kontakt2.KontaktId : null;
        entity.Kontakt3 = ApplyHauptkontakt(entity, adresse.Hauptkontakt3);
        entity.Kontakt3Id = entity.Kontakt3?.KontaktId is > 0 ? entity.Kontakt3.KontaktId : null;
    }

    /// <summary>Ein Hauptkontakt ohne Id wird als neuer Kontakt der Adresse angelegt; seine Id setzt EF beim Speichern über die Navigation.</summary>
    private AdrKontakte ApplyHauptkontakt(AdrAdressen adresse, DtoKontakt dtoKontakt)
    {
        // A null DTO or blank contact text means this slot has no main contact.
        if (dtoKontakt is null || string.IsNullOrWhiteSpace(dtoKontakt.Kontakt))
        {
            return null;
        }

        // An id of -1 always creates a contact. Any other id is searched only among this address's
        // contacts, so an unknown id, or one belonging to another address, also creates a new
        // contact instead of moving one.
        var kontakt = dtoKontakt.KontaktId == KeineId ? null : _ctx.AdrKontakte.FirstOrDefault(k => k.KontaktId == dtoKontakt.KontaktId && k.AdrNrGes == adresse.AdrNrGes);
        if (kontakt is null)
        {
            kontakt = new AdrKontakte { AdrNrGes = adresse.AdrNrGes };
            _ctx.AdrKontakte.Add(kontakt);
        }

        ApplyKontakt(kontakt, dtoKontakt);
        return kontakt;
    }

    private static void ApplyKontakt(AdrKontakte kontakt, DtoKontakt dtoKontakt)
    {
        // Further down, Telefon, Mobil and Fax contacts also get a digits-only TelNrN; for
        // example, "+49 (0) 30-123" becomes "49030123". Other types get null, and a null contact
        // text gives an empty string.
        kontakt.Kontaktart = dtoKontakt.Kontaktart;
        kontakt.Kontakt = dtoKontakt.Kontakt;
        kontakt.KontaktName = dtoKontakt.KontaktName;
        kontakt.Bemerkung = dtoKontakt.Bemerkung;
        kontakt.KontaktartTyp = dtoKontakt.KontaktartTyp;
        // Only null and -1 mean no contact person. A value of 0 is kept as given, unlike in
        // IdOderNull.
        kontakt.AnsprechpartnerId = dtoKontakt.AnsprechpartnerId is null or KeineId ? null : dtoKontakt.AnsprechpartnerId;
        // Telefonnummern werden zusätzlich nur mit ihren Ziffern gespeichert (für die Suche nach Rufnummern).
        kontakt.TelNrN = dtoKontakt.Kontaktart is Kontaktart.Telefon or Kontaktart.Mobil or Kontaktart.Fax
            ? Regex.Replace(dtoKontakt.Kontakt ?? string.Empty, @"\D", string.Empty)
            : null;
    }

    /// <summary>
    /// Copies every field unconditionally, so null DTO values clear stored ones. The address code
    /// and the id are never changed here.
    /// </summary>
    private static void ApplyAnsprechpartner(AdrAnsprechpartner entity, DtoAnsprechpartner dto)
    {
        entity.Nachname = dto.Nachname;
        entity.Vorname = dto.Vorname;
        entity.Zusatz = dto.Zusatz;
        entity.Bemerkung = dto.Bemerkung;
        entity.Geburtstag = dto.Geburtstag;
        entity.AnredeId = IdOderNull(dto.Anrede?.AnredeId);
        entity.BenutzerFeld1 = dto.BenutzerFeld1;
        entity.BenutzerFeld2 = dto.BenutzerFeld2;
        entity.BenutzerFeld3 = dto.BenutzerFeld3;
        entity.BenutzerFeld4 = dto.BenutzerFeld4;
        entity.BenutzerFeld5 = dto.BenutzerFeld5;
    }

    /// <summary>
    /// Lets each field check in ApplyAsync be a single line. When nothing changed, no right lookup
    /// is made.
    /// </summary>
    private async Task EnsureFeldrechtAsync(bool geaendert, Recht recht)
    {
        if (geaendert)
        {
            await _rechtService.EnsureZugriffAsync(recht, RechtLevel.Schreiben);
        }
    }

    private async Task<IDictionary<int, string>> LoadBenutzerfeldBezeichnungenAsync()
    {
        var inhalt = (await _grunddatenService.LoadAllgemeinAsync(GrdKeyAdressen)).FirstOrDefault()?.GrdInhalt ?? string.Empty;
        return Enumerable.Range(1, 5).ToDictionary(i => i, i =>
        {
            // For example, <lblBenutzerfeld3>Branche</lblBenutzerfeld3> gives Branche for key 3,
            // matched ignoring case. The pattern does not span line breaks, so a missing tag, or a
            // label containing a line break, falls back to "Benutzerfeld 3".
            var match = Regex.Match(inhalt, $"<lblBenutzerfeld{i}>(.*)</lblBenutzerfeld{i}>", RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value : $"Benutzerfeld {i}";
        });
    }

    /// <summary>
    /// The keys are the numeric enum values. Distinct keeps aliases with the same number from
    /// breaking ToDictionary, and Enum.GetName then returns one of the alias names.
    /// </summary>
    private static IDictionary<int, string> EnumLookup<T>() where T : struct, Enum
        => Enum.GetValues<T>().Select(v => Convert.ToInt32(v)).Distinct().ToDictionary(v => v, v => Enum.GetName(typeof(T), v));

    /// <summary>
    /// Maps null, -1 and 0 to null and passes every other id through, including negatives other
    /// than -1.
    /// </summary>
    private static int? IdOderNull(int? id) => id is null or KeineId or 0 ? null : id;
}
