/*
 * Decides, per tenant of the current HTTP request, which configured database a table lives in, and
 * builds connection strings from settings read through IConfigParser. The tenant is the
 * FirmenKuerzel from the request query; without one, the settings of the mandant named default are
 * used. GetDbName chains the steps: tenant, then the table's DatabaseFamily from a fixed name
 * table, then that mandant's family section, whose parsed database name is returned.
 * GetIdentityConnectionString and GetFirstDbConnectionString always use the default mandant,
 * whatever the request.
 */
using Alvedor.Api.Model.BnSettings;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Model.EntityFramework;

/// <summary>
/// Holds no mutable state of its own, so every call reads the tenant afresh from the current
/// HttpContext.
/// </summary>
internal class DbConnectionStringHelper : IDbConnectionStringHelper
{
    /// <summary>
    /// Adressen and default are the family and mandant used when no request-specific choice
    /// applies. The mandant also serves as the fallback whenever the request has no tenant.
    /// </summary>
    private const DatabaseFamily DefaultDatabaseFamily = DatabaseFamily.Adressen;
    private const string DefaultMandantname = "default";

    private readonly IConfigParser _configParser;
    /// <summary>
    /// Read on every GetTenant call, so results follow whichever request the call runs in.
    /// </summary>
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly ILogger<DbConnectionStringHelper> _logger;
    /// <summary>
    /// Used only by GetIdentityConnectionString for the RenameIdentitySrvDb switch.
    /// </summary>
    private readonly IConfiguration _configuration;

    public DbConnectionStringHelper(IConfigParser configParser, IHttpContextAccessor httpContextAccessor,
        ILogger<DbConnectionStringHelper> logger, IConfiguration configuration)
    {
        _configParser = configParser;
        _httpContextAccessor = httpContextAccessor;
        _logger = logger;
        _configuration = configuration;

        // Looks up the default mandant's Benutzerdaten section once, at construction, only to log
        // its server name. Any failure of that lookup therefore surfaces when the helper is
        // created.
        string identityDbServer = _configParser.GetDbFamilySection(DefaultMandantname, DatabaseFamily.Benutzerdaten).ParsedPfad.server;
        _logger.LogInformation("Connection to identity-server-database: {server}", identityDbServer);
    }

    /// <summary>
    ///     Ermittelt den tenant anhand des FirmenKuerzel aus dem aktuellen Request.
    ///     Ist kein FirmenKuerzel vorhanden, wird ein leerer String geliefert.
    /// </summary>
    /// <returns>Gibt den tenant anhand des FirmenKuerzel wieder</returns>
    public string GetTenant()
    {
        // HttpContext is null outside a request, for example in a background task. The
        // null-conditional then yields null and the tenant ends up empty.
        HttpContext? httpContext = _httpContextAccessor.HttpContext;

        // The tenant comes only from the request's query string, via GetFirmenKuerzel; headers,
        // route values and claims are not consulted here.
        var tenant = httpContext?.Request.Query.GetFirmenKuerzel();

        // Null is normalised so callers can concatenate or compare the result, as the query
        // context factory does. GetMandantnameForSettingsFile later turns the empty value into
        // default.
        if (tenant == null)
        {
            tenant = string.Empty;
        }

        return tenant;
    }

    /// <summary>
    /// Liefert den Datenbanknamen zur angefragten Datenbankfamilie zurück.
    /// </summary>
    /// <param name="tablename">Entität in der Datenbank.</param>
    /// <returns>der Datenbankname zur angefragten Datenbankfamilie</returns>
    public string GetDbName(string tablename)
    {
        // The order matters for failure: an unknown table throws from GetDatabaseFamily before any
        // settings are read. Example: no tenant and table Rechnung give family Journal, mandant
        // default, and the database part of default's Journal section.
        string tenant = GetTenant();
        DatabaseFamily dbFamily = GetDatabaseFamily(tablename);
        // An empty tenant is swapped for default here, so every request without FirmenKuerzel
        // shares the default mandant's databases.
        string mandant = GetMandantnameForSettingsFile(tenant);

        // Returns only the parsed database part of the section path, not a connection string.
        return _configParser.GetDbFamilySection(mandant, dbFamily).ParsedPfad.database;
    }

    /// <summary>
    /// Liefert den Datenbanknamen mit Standardschema zur angefragten Datenbankfamilie zurück.
    /// </summary>
    /// <param name="tableName">Entität in der Datenbank.</param>
    /// <returns>der Datenbankname mit Standardschema zur angefragten Datenbankfamilie</returns>
    public string GetDbNameMitStandardSchema(string tableName)
    {
        // Goes through GetDbName, so it inherits the tenant lookup and throws for unknown tables
        // in the same way.
        var databaseName = GetDbName(tableName);

        // An empty or null database name is returned unchanged, so callers get no bare []..
        // prefix.
        if (!string.IsNullOrEmpty(databaseName))
        {
            // Example: database Wartung becomes [Wartung].., so a caller appends the table name to
            // get [Wartung]..TableName.
            databaseName = $"[{databaseName}]..";
        }

        return databaseName;
    }

    /// <summary>
    ///     Liefert den DB-Connectionstring der Adressdatenbank des Default-Mandanten zurück.
    /// </summary>
    /// <returns>Datenbank-Connectionstring</returns>
    public string GetFirstDbConnectionString()
    {
        // Ignores the request entirely and returns the ready-built ConnectionString of the default
        // mandant's Adressen section.
        var familySection = _configParser.GetDbFamilySection(DefaultMandantname, DefaultDatabaseFamily);

        return familySection.ConnectionString;
    }

    /// <summary>
    /// Liefert den Datenbankpfad (ParsedPfad.Pfad) für die angefragte Datenbankfamilie ohne Parsing zurück.
    /// </summary>
    /// <param name="dbFamily">Angefragte Datenbankfamilie.</param>
    /// <returns>Für den Mandanten anhand der settings.json ermittelte Datenbankpfad.</returns>
    public string GetDatenbankPfadForDbFamily(DatabaseFamily dbFamily)
    {
        // Unlike GetDbName, this method goes by a family the caller names and returns the unparsed
        // Pfad. The Pfad is resolved for the current tenant, or for default without one.
        var mandant = GetMandantnameForSettingsFile(GetTenant());

        return _configParser.GetDbFamilySection(mandant, dbFamily).Pfad;
    }

    /// <summary>
    ///     OI - die Identity-ConnectionString ist derzeit nicht Mandanten-Abhängig!
    ///     Liefert den Identity-DB-Connectionstring anhand der Benutzerdaten-Konfiguration des Default-Mandanten zurück.
    /// </summary>
    public string GetIdentityConnectionString()
    {
        _logger.LogTrace("{Method}())", nameof(GetIdentityConnectionString));

        // Server, user and password come from the default mandant's Benutzerdaten path; the tenant
        // of the request plays no part.
        var parsedPfad = _configParser.GetDbFamilySection(DefaultMandantname, DatabaseFamily.Benutzerdaten).ParsedPfad;
        var host = parsedPfad.server;
        var user = parsedPfad.userName;
        var password = parsedPfad.password;
        // The database name is fixed rather than taken from the path's database part. If user or
        // password is empty, the result uses Integrated Security (the process's Windows identity);
        // only when both are set are they written into the string. Both forms set Encrypt=true and
        // TrustServerCertificate=True.
        var database = "IdentitySrv";

        // The flag defaults to false when absent. With RenameIdentitySrvDb true and
        // Identity:LinkId 42, the database becomes IdentitySrv_42; a missing LinkId reads as null
        // and leaves IdentitySrv_.
        if (_configuration.GetValue<bool>("RenameIdentitySrvDb", false))
        {
            database += $"_{_configuration.GetValue<string>("Identity:LinkId")}";
        }

        // Integrated Security nutzen bzw. ohne Benutzername und Kennwort?
        return string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password)
            ? $"server={host};database={database};Integrated Security=True;TrustServerCertificate=True;Encrypt=true;"
            : $"server={host};database={database};user={user};password={password};TrustServerCertificate=True;Encrypt=true;";
    }

    /// <summary>
    ///     Ein im Projekt aus der Urspungsanlage hinzugefügte Converter bereitet technisch die Nutzung aber nur bedingt für ein
    ///     aktuelles .Net vor.
    /// </summary>
    /// <returns>SQL-Connectionstring</returns>
    public string BuildStandardSqlConnectionString(string alvedorConnectionString)
    {
        _logger.LogTrace("{Method} ({alvedorConnectionString})", nameof(BuildStandardSqlConnectionString), alvedorConnectionString);

        // The conversion is delegated entirely to DbFamilieSection: a temporary section receives
        // the input as Pfad, and its ConnectionString property produces the result.
        return new DbFamilieSection { Pfad = alvedorConnectionString }.ConnectionString;
    }

    /// <summary>
    /// Turns the tenant into the mandant key for the settings. Null or empty gives default;
    /// anything else passes through unchanged, with no check here that such a mandant exists.
    /// </summary>
    private string GetMandantnameForSettingsFile(string mandant)
    {
        if (!string.IsNullOrEmpty(mandant))
            return mandant;
        return DefaultMandantname;
    }

#pragma warning disable S1151
    private DatabaseFamily GetDatabaseFamily(string tablename) => tablename.ToLower() switch
    {
        // diese Tabellen gehören in die Adressdatenbank
        "adradressen" or
            "adradressverteiler" or
            "adranreden" or
            "adransprechpartner" or
            "adrbanken" or
            "adrbriefanreden" or
            "adrkonditionen" or
            "adrkontakte" or
            "adrorte" or
            "adrrabatte" or
            "adrselekts" or
            "adrsonderfaktoren" or
            "adrsonderpreise" or
            "adrtextrecherche" or
            "adrverknuepfungen" or
            "adrverteiler" or
            "adrwunschtermin" => DatabaseFamily.Adressen,

        // diese Tabellen gehören in die Archivdatenbank
        "archiv" or
            "archivverw" or
            "archive" or
            "archivfiles" or
            "archivfilesrevision" or
            "archivheader" or
            "archivrelations" or
            "archivstempel" or
            "archivverzeichnis" or
            "archivverzeichnislink" or
            "alvedorlizenz" => DatabaseFamily.Archivdaten,

        // diese Tabellen gehören in die Datenbank "Artikel.mdb"
        "artverzeichnisdetails" or
            "artverzeichnisstruktur" => DatabaseFamily.Artikelverzeichnis,

        // diese Tabellen gehören in die Datenbank "Bestelldaten.mdb"
        "bestellpos" or
            "bestellung" or
            "leihstellung" or
            "lieferung" => DatabaseFamily.Bestelldaten,

        // diese Tabellen gehören in die Datenbank "Eingangsrechnungen.mdb"
        "rebbemerkung" or
            "rebbuchung" or
            "rebeinrechnung" or
            "reblieferschein" or
            "rebtextmemo" or
            "rebzahlung" or
            "rebzahlungart" or
            "extrechbelegeingang" or
            "extrechbelegeingangpos" or
            "marxadressen" or
            "marxbrowscfg" or
            "marxbrowsersuche" or
            "marxediformat" or
            "marxediftpprotokoll" or
            "marxformcfg" or
            "marxglobalcfg" or
            "marxprogressprotokoll" or
            "marxtabkonfig" => DatabaseFamily.Eingangsrechnungsbuch,

        // diese Tabellen gehören in die Datenbank "GeraeteSteuerDatei"
        "gumvbuchungen" or
            "gumvgeraeteblock" or
            "gumvgeraetegruppen" or
            "gumvreparatur" or
            "gumvstammdaten" or
            "gumvzulieferer" => DatabaseFamily.Geraete,

        // diese Tabellen gehören in die Datenbank "Grunddaten.mdb"
        "ajournsuche" or
            "bankverbindungen" or
            "datanormdownload" or
            "datanormdownloadfile" or
            "datanormdownloadfiles" or
            "emailbuch" or
            "epost" or
            "grdfelde" or
            "kalkulationsdaten" or
            "kalkulationsdateneinstellwerte" or
            "kategorienverzeichnisstruktur" or
            "kategorienverzeichnisstrukturtextbausteine" or
            "menuegruppen" or
            "menuelaschen" or
            "menueprogramme" or
            "menueprogrammeext" or
            "menuevorlagen" or
            "mittellohnwerte" or
            "ordnerbeschriftung" or
            "raumbuchverzeichnisstruktur" or
            "rohstoffnotierungen" or
            "rohstoffnotierungenhistory" or
            "servicelog" or
            "smsbuch" or
            "textbausteine" or
            "artikeltosyncmobilermonteurstate" => DatabaseFamily.Grunddaten,

        // diese Tabellen gehören in die Datenbank "Histori.mdb"
        "histarbzeit" or
            "histauftr" or
            "histpos" or
            "histrech" or
            "histrechfw" or
            "konv2euro_geschichte" => DatabaseFamily.Geschichte,

        // diese Tabellen gehören in die Datenbank "Journal.mdb"
        "angebot" or
            "angebotfw" or
            "angpos" or
            "erlgrp" or
            "erlkonten" or
            "gobdprotokoll" or
            "rechnung" or
            "rechnungfw" or
            "rechpos" or
            "rechzahlungen" => DatabaseFamily.Journal,

        // diese Tabellen gehören in die Datenbank "KBU"
        "kassenabschluss" or
            "kbubelege" or
            "kbubuchungen" or
            "kbukassen" or
            "kbutagesabschluss" or
            "kbuunbararten" or
            "sachkonten" or
            "steuerkonten" => DatabaseFamily.Barverkauf,

        // diese Tabellen gehören in die Datenbank "KBULOG"
        "kasselogbeleg" or
            "kasselogbelegpos" => DatabaseFamily.BarverkaufProtokoll,

        // diese Tabellen gehören in die Datenbank "Lager1.mdb"
        "lager" or
            "lager2gh" or
            "lagerartikelqualifikation" or
            "lagerartikelquantifikation" or
            "lagerbestand" or
            "lagergewichtrohstoffe" or
            "lagerstruktur" or
            "seriennr" or
            "seriennrlog" or
            "updates_hauptlager" or
            "hptl_lager2gh" or
            "hptl_lagerartikelqualifikation" or
            "hptl_lagerartikelquantifikation" or
            "hptl_lagerbestand" or
            "hptl_lagergewichtrohstoffe" or
            "hptl_lagerorte" or
            "hptl_einstellungen" or
            "buchungsautomatxml" => DatabaseFamily.Hauptlager,

        // diese Tabellen gehören in die Datenbank "Lager1Log.mdb"
        "lagerprotokoll" or
            "hauptlagerprotokoll" => DatabaseFamily.HauptlagerProtokoll,

        // diese Tabellen gehören in die Datenbank "Montage.mdb"
        "bedarfsmeldung" or
            "bedarfsmeldungpositionen" or
            "montjourn" or
            "montjournbase64items" or
            "montjournmoblog" or
            "montjournmonteurestundenid" or
            "montjournpos" or
            "montjournposlager" or
            "montjournposmat" or
            "montjournaufmass" or
            "montjourntelefonannahme" or
            "montstrgterminverschiebungmm" => DatabaseFamily.Montageauftragsjournal,

        // diese Tabellen gehören in die Datenbank "Personal.mdb"
        "arbeitszeit" or
            "feiertage" or
            "lohnarten" or
            "monteurgruppe" or
            "monteurgruppegeraete" or
            "monteurgruppepersonal" or
            "personal" or
            "personalbewertung" or
            "personaljahreswerte" or
            "personalqualifikation" or
            "regelarbeitszeit" or
            "taetigkeiten" or
            "taetigkeitenlohnarten" => DatabaseFamily.Personal,

        // diese Tabellen gehören in die Datenbank "Preisspiegel.mdb"
        "psbieter" or
            "psbietergruppe_bieterkopf" or
            "psbietergruppen" or
            "psbieterkopf" or
            "pspositionen" or
            "pspreise" or
            "pspreisekorr" or
            "pspreiszusammensetzung" or
            "psprojekt" or
            "psrabattvereinbarungen" => DatabaseFamily.Preisspiegel,

        // diese Tabellen gehören in die Datenbank "Projekt.mdb"
        "aufmass" or
            "aufmassblatt" or
            "aufmasserlaeuterungzeilentext" or
            "aufmassformel" or
            "aufmasskopf" or
            "aufmassmassenaufnahme" or
            "aufmassnr" or
            "aufmassposition" or
            "bstlagerbeleg" or
            "bstlagerbuchung" or
            "posbilder" or
            "position" or
            "positionzuschlaege" or
            "posmat" or
            "projekt" or
            "projektadressen" or
            "projektinfo" or
            "projektnachtrag" or
            "projektstatus" or
            "raumbuchverzeichnisstrukturprojekt" or
            "updates_projektdaten" or
            "kalkpauschalkosten" or
            "kalkprotokolle" => DatabaseFamily.Projekt,

        // diese Tabellen gehören in die Datenbank "Referenz.mdb"
        "konv2euro" or
            "konv2euro_lager_2" or
            "updates_referenzdaten" or
            "vergleich" or
            "referenzen" => DatabaseFamily.Referenzdaten,

        // diese Tabellen gehören in die Datenbank "Regie.mdb"
        "checkchanges" or
            "konv2euro_regie" or
            "regie" or
            "regiedeleted" or
            "regieinfo" or
            "regiepos" or
            "regieposbilder" or
            "regiestatus" or
            "updates_regiedaten" => DatabaseFamily.Regie,

        // diese Tabellen gehören in die Datenbank "Terminsteuerdatei.mdb"
        "montstrg" or
            "montstrgeinstellungen" or
            "montstrgpers" or
            "montstrgrelations" or
            "montstrgtermine" or
            "montstrgterminserie" or
            "montstrgterminserieausnahmen" => DatabaseFamily.Termindaten,

        // diese Tabellen gehören in die Datenbank "Termin.mdb"
        "wflowadressen" or
            "wflowaktivitaeten" or
            "wflowaktivitaetentoautoaktivitaeten" or
            "wflowarten" or
            "wflowartgruppen" or
            "wflowartusers" or
            "wflowautoaktivitaeten" or
            "wflowautoaktivitaetenadressen" or
            "wflowautoaktivitaetenworkflow" or
            "wflowereignisaktivitaeten" or
            "wflowgruppen" or
            "wflowinfos" or
            "wflowprioritaeten" or
            "wflowselekts" or
            "wflowunteraktivitaeten" or
            "wflowusers" or
            "wflowhilfreich" or
            "wflowverknuepfungen" => DatabaseFamily.Aktivitaetenmanagement,

        // diese Tabellen gehören in die Datenbank "Wartung.mdb"
        "wartanlagen" or
            "wartantritt" or
            "wartauftraege" or
            "wartauftraegeinfo" or
            "wartauftragmat" or
            "wartauftragpos" or
            "wartgeraete" or
            "wartgridgeraetedaten" or
            "wartgridmasken" or
            "wartmessdaten" or
            "wartmonteure" or
            "wartposbilder" or
            "wartselektanlage" or
            "wartselektvertrag" or
            "warttermine" or
            "wartterminnrblock" or
            "wartvertraege" or
            "wartungsrahmenanlagen" or
            "wartungsgruppenanlagen" or
            "wartungsgruppenanlagenbilder" or
            "wartungsanlagen" or
            "wartungsanlagenbilder" or
            "wartungsantrittsprioritaeten" or
            "wartungssonderpreise" or
            "wartungsadresszuordnungen" or
            "wartungsadresszuordnungarten" or
            "wartungsgeraete" or
            "wartungsgeraeteartikel" or
            "wartungsgeraetemasken" or
            "wartungsgeraetemaskenartikel" or
            "raumbuchverzeichnisstrukturwartung" or
            "wartungsintervalle" or
            "wartungsblockartikel" or
            "wartungsgeraeteebenen" or
            "wartungsgeraetegruppen" or
            "wartungsmessdaten" or
            "wartungsmessdatenarten" or
            "wartungslogbuch" or
            "wartungslogbucharten" or
            "wartungsintervallegeraete" or
            "wartungsintervalleinfotexte" or
            "wartungsintervallelink" or
            "wartungsintervallvertragspositionen" or
            "wartungsvertraege" or
            "wartungsvorschau" or
            "wartungsvorschaumonate" or
            "wartungstermine" => DatabaseFamily.Wartung,

        // diese Tabellen gehören in die Datenbank "Zubehoer.mdb"
        "basis" or
            "burgerle" or
            "druck" or
            "katalog" or
            "kataloggruppe" or
            "kataloggruppenartikelauswahl" or
            "mengeneh" or
            "ubrahmen" or
            "vorlauf" => DatabaseFamily.Katalogssteuerdatei,

        // diese Tabellen gehören in die Datenbank "IdentitySrv"
        "logbenutzer" or 
            "logfirmen" or
            "logfirmenzugang" or
            "loggrunddaten" or
            "loggruppen" or
            "loggruppenzugang" or
            "logrechte" or
            "logzugriffe" or
            "lognotifyregs" => DatabaseFamily.Benutzerdaten,

        _ => throw new AlvedorServerConfigurationException($"Angeforderte Tabelle \"{tablename}\" wurde nicht zugewiesen.")
    };
#pragma warning restore S1151
}
