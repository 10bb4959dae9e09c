/*
 * Carries one Rechnung record as plain settable properties, with no logic beyond creating the
 * payment collection in the constructor. Every scalar property is nullable, so an unfilled value
 * reads as null rather than zero or false. The ErlGrp and AdrAdressen references sit beside the
 * plain AbtNr and AdrKuerz values, and RechZahlungen items hang off Zahlungen. Nothing here
 * computes or checks amounts, dates or the numbered series, so keeping the fields consistent rests
 * with whatever code fills and saves the object.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Values.Journal;
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Journal;

public class Rechnung
{
    /// <summary>
    /// Starts Zahlungen as an empty collection, so callers can add payments to a new object without
    /// a null check; the public setter still lets other code replace it.
    /// </summary>
    public Rechnung()
    {
        // A HashSet ignores an Add whose item equals one already present under RechZahlungen's
        // equality, and it keeps no insertion order to rely on.
        Zahlungen = new HashSet<RechZahlungen>();
    }

    /// <summary>
    /// Nullable and unchecked here, so an object can exist without a RechNr, and this class
    /// enforces no uniqueness.
    /// </summary>
    public string? RechNr { get; set; }

    public DateTime? ErstDat { get; set; }

    public double? ZAKond { get; set; }

    public int? AbtNr { get; set; }

    /// <summary>
    /// Set independently of AbtNr; assigning one does not update the other, so the two can disagree
    /// in memory.
    /// </summary>
    public ErlGrp? Abteilung { get; set; }

    public double? Materialwert { get; set; }

    public double? Lohnwert { get; set; }

    public double? LohnStd { get; set; }

    public double? ZuAbschlagWert { get; set; }

    public double? UStBasis { get; set; }

    public double? UStWert { get; set; }

    /// <summary>
    /// Not derived from the net, tax or surcharge fields: UStBasis 100 and UStWert 19 leave
    /// Bruttowert null until something assigns it.
    /// </summary>
    public double? Bruttowert { get; set; }

    public DateTime? UEBGDat { get; set; }

    /// <summary>
    /// MahnDat1 to MahnDat4 are separate slots; none is filled from another, and the class does not
    /// link them to Mahnstatus.
    /// </summary>
    public DateTime? MahnDat1 { get; set; }

    public DateTime? MahnDat2 { get; set; }

    public DateTime? MahnDat3 { get; set; }

    public DateTime? MahnDat4 { get; set; }

    public DateTime? ZAEInDat { get; set; }

    public double? Zahlbetr { get; set; }

    public double? SkontoPr { get; set; }

    public double? SkontoBetr { get; set; }

    public DateTime? SkontoDatum { get; set; }

    public DateTime? Nettodatum { get; set; }

    /// <summary>
    /// KoArt1 through KoArt99 are 99 separate nullable doubles with no array or index, so code that
    /// walks them by number has to name each property or use reflection.
    /// </summary>
    public double? KoArt1 { get; set; }

    public double? KoArt2 { get; set; }

    public double? KoArt3 { get; set; }

    public double? KoArt4 { get; set; }

    public double? KoArt5 { get; set; }

    public double? KoArt6 { get; set; }

    public double? KoArt7 { get; set; }

    public double? KoArt8 { get; set; }

    public double? KoArt9 { get; set; }

    public double? KoArt10 { get; set; }

    public double? KoArt11 { get; set; }

    public double? KoArt12 { get; set; }

    public double? KoArt13 { get; set; }

    public double? KoArt14 { get; set; }

    public double? KoArt15 { get; set; }

    public double? KoArt16 { get; set; }

    public double? KoArt17 { get; set; }

    public double? KoArt18 { get; set; }

    public double? KoArt19 { get; set; }

    public double? KoArt20 { get; set; }

    public double? KoArt21 { get; set; }

    public double? KoArt22 { get; set; }

    public double? KoArt23 { get; set; }

    public double? KoArt24 { get; set; }

    public double? KoArt25 { get; set; }

    public double? KoArt26 { get; set; }

    public double? KoArt27 { get; set; }

    public double? KoArt28 { get; set; }

    public double? KoArt29 { get; set; }

    public double? KoArt30 { get; set; }

    public double? KoArt31 { get; set; }

    public double? KoArt32 { get; set; }

    public double? KoArt33 { get; set; }

    public double? KoArt34 { get; set; }

    public double? KoArt35 { get; set; }

    public double? KoArt36 { get; set; }

    public double? KoArt37 { get; set; }

    public double? KoArt38 { get; set; }

    public double? KoArt39 { get; set; }

    public double? KoArt40 { get; set; }

    public double? KoArt41 { get; set; }

    public double? KoArt42 { get; set; }

    public double? KoArt43 { get; set; }

    public double? KoArt44 { get; set; }

    public double? KoArt45 { get; set; }

    public double? KoArt46 { get; set; }

    public double? KoArt47 { get; set; }

    public double? KoArt48 { get; set; }

    public double? KoArt49 { get; set; }

    public double? KoArt50 { get; set; }

    public double? KoArt51 { get; set; }

    public double? KoArt52 { get; set; }

    public double? KoArt53 { get; set; }

    public double? KoArt54 { get; set; }

    public double? KoArt55 { get; set; }

    public double? KoArt56 { get; set; }

    public double? KoArt57 { get; set; }

    public double? KoArt58 { get; set; }

    public double? KoArt59 { get; set; }

    public double? KoArt60 { get; set; }

    public double? KoArt61 { get; set; }

    public double? KoArt62 { get; set; }

    public double? KoArt63 { get; set; }

    public double? KoArt64 { get; set; }

    public double? KoArt65 { get; set; }

    public double? KoArt66 { get; set; }

    public double? KoArt67 { get; set; }

    public double? KoArt68 { get; set; }

    public double? KoArt69 { get; set; }

    public double? KoArt70 { get; set; }

    public double? KoArt71 { get; set; }

    public double? KoArt72 { get; set; }

    public double? KoArt73 { get; set; }

    public double? KoArt74 { get; set; }

    public double? KoArt75 { get; set; }

    public double? KoArt76 { get; set; }

    public double? KoArt77 { get; set; }

    public double? KoArt78 { get; set; }

    public double? KoArt79 { get; set; }

    public double? KoArt80 { get; set; }

    public double? KoArt81 { get; set; }

    public double? KoArt82 { get; set; }

    public double? KoArt83 { get; set; }

    public double? KoArt84 { get; set; }

    public double? KoArt85 { get; set; }

    public double? KoArt86 { get; set; }

    public double? KoArt87 { get; set; }

    public double? KoArt88 { get; set; }

    public double? KoArt89 { get; set; }

    public double? KoArt90 { get; set; }

    public double? KoArt91 { get; set; }

    public double? KoArt92 { get; set; }

    public double? KoArt93 { get; set; }

    public double? KoArt94 { get; set; }

    public double? KoArt95 { get; set; }

    public double? KoArt96 { get; set; }

    public double? KoArt97 { get; set; }

    public double? KoArt98 { get; set; }

    public double? KoArt99 { get; set; }

    /// <summary>
    /// Zus0 through Zus9 are ten more nullable doubles, numbered from zero, unlike the KoArt
    /// series, which starts at one.
    /// </summary>
    public double? Zus0 { get; set; }

    public double? Zus1 { get; set; }

    public double? Zus2 { get; set; }

    public double? Zus3 { get; set; }

    public double? Zus4 { get; set; }

    public double? Zus5 { get; set; }

    public double? Zus6 { get; set; }

    public double? Zus7 { get; set; }

    public double? Zus8 { get; set; }

    public double? Zus9 { get; set; }

    public string? ProjNr { get; set; }

    public string? Betreff { get; set; }

    public string? AdrKuerz { get; set; }

    /// <summary>
    /// Kept beside AdrKuerz; as with Abteilung, nothing here keeps the reference and the short
    /// string in step.
    /// </summary>
    public AdrAdressen? Adresse { get; set; }

    public string? DebNr { get; set; }

    public string? RechArt { get; set; }

    public string? StornoMK { get; set; }

    public string? Mahnsper { get; set; }

    public string? Auswahl { get; set; }

    public string? BerWerte { get; set; }

    public string? SkontoUmfang { get; set; }

    public string? ErhRech { get; set; }

    public string? BearbMerker { get; set; }

    public short? RechTyp { get; set; }

    public int? Banknummer { get; set; }

    public string? RegieProjekt { get; set; }

    public bool? RechnungInFw { get; set; }

    public string? BenutzerId { get; set; }

    /// <summary>
    /// Float here, while MwstSatz2 and MwstSatz3 are double, so comparing or combining the three
    /// rates mixes precisions.
    /// </summary>
    public float? MwstSatz { get; set; }

    public bool? History { get; set; }

    public bool? AZ { get; set; }

    /// <summary>
    /// Decimal, unlike the double amounts above; C# has no implicit conversion between decimal and
    /// double, so arithmetic with Zahlbetr or Bruttowert needs an explicit cast.
    /// </summary>
    public decimal? RestBetrag { get; set; }

    public bool? Konv2Euro { get; set; }

    public string? ZusAdr { get; set; }

    public string? BemerkZahlEingang { get; set; }

    public string? Info1 { get; set; }

    public string? Info2 { get; set; }

    public string? Info3 { get; set; }

    public string? AZVerrechnetIn { get; set; }

    public DateTime? SEFaelligkeit { get; set; }

    public double? VerrBetrag { get; set; }

    public string? Kategorie { get; set; }

    public string? LieferAdr { get; set; }

    public DateTime? LeistungsDatum { get; set; }

    public double? ZESonstAbzug { get; set; }

    public double? MwstSatz2 { get; set; }

    public double? MwstSatz3 { get; set; }

    /// <summary>
    /// UstBasis2, UstBasis3, UstWert2 and UstWert3 add two more slots to UStBasis and UStWert,
    /// spelled Ust rather than USt, which matters for case-sensitive name matching.
    /// </summary>
    public double? UstBasis2 { get; set; }

    public double? UstBasis3 { get; set; }

    public double? UstWert2 { get; set; }

    public double? UstWert3 { get; set; }

    public string? LogHinweise { get; set; }

    public ZahlungStatus? ZahlungStatus { get; set; }

    public string? EditUser { get; set; }

    public DateTime? EditDate { get; set; }

    public short? Mahnstatus { get; set; }

    public string? AuftrNr { get; set; }

    /// <summary>
    /// Decimal amount next to the float rate Verzugszins, so deriving one from the other needs an
    /// explicit conversion.
    /// </summary>
    public decimal? Verzugszinsbetrag { get; set; }

    public float? Verzugszins { get; set; }

    public decimal? Mahngebuehr { get; set; }

    /// <summary>
    /// Four nullable ids numbered like MahnDat1 to MahnDat4; the class does not tie each id to its
    /// date.
    /// </summary>
    public int? ArchivFilesRevisionIdMahn1 { get; set; }

    public int? ArchivFilesRevisionIdMahn2 { get; set; }

    public int? ArchivFilesRevisionIdMahn3 { get; set; }

    public int? ArchivFilesRevisionIdMahn4 { get; set; }

    /// <summary>
    /// Non-nullable type set up in the constructor; an object initializer or mapper that assigns it
    /// replaces the HashSet with whatever collection it supplies.
    /// </summary>
    public ICollection<RechZahlungen> Zahlungen { get; set; }
}
