/*
 * Runs the same installation-number reference search over WartungAnlage entities, whose address
 * fields are the Kuerzel properties. The constructor gives the base class a fixed mapping that
 * also sets HVorgangsArtWartung to Anlagenart.Wartung for every record. BaueAbfrageAsync narrows
 * the query to one AnlagenNr. CreateZusaetzlichesMapping then adds AdresseMieterKuerzel,
 * AdressePaechterKuerzel and AdresseHausmeisterKuerzel as further references.
 */
using AutoMapper;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Archiv;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheWartungsanlageV2 : BezugSucheServiceBase<WartungAnlage>
{
    /// <summary>
    /// Uses the same single Bezugsart value, Wartungsanlagen, as BezugSucheWartungsanlage.
    /// </summary>
    protected override Bezugsart[] LookupType { get; } = { Bezugsart.Wartungsanlagen };

    /// <summary>
    /// AdresseAnlageKuerzel, AdresseRechnungKuerzel and AdresseHausverwalterKuerzel fill main
    /// address slots 1 to 3 in that order. The main reference kind and HVorgangsArtWartung are
    /// constants that ignore the record.
    /// </summary>
    public BezugSucheWartungsanlageV2(
        ILogger<BezugSucheWartungsanlage> logger,
        IAlvedorContext context,
        IMapperConfigurationFactory mapperConfigurationFactory)
        : base(
            logger,
            context,
            mapperConfigurationFactory,
            new ArchivBezugEntityMapping<WartungAnlage>
            {
                HauptVorgangArt = _ => Hauptbezugsart.Wartungsanlagen,
                HauptVorgangNummer = w => w.AnlagenNr,
                Hauptadresse1 = w => w.AdresseAnlageKuerzel,
                Hauptadresse2 = w => w.AdresseRechnungKuerzel,
                Hauptadresse3 = w => w.AdresseHausverwalterKuerzel,
                HVorgangsArtWartung = _ => Anlagenart.Wartung,
            })
    {
    }

    protected override IQueryable<WartungAnlage> BaueAbfrageAsync(IQueryable<WartungAnlage> query, string bezug)
    {
        // Matches AnlagenNr against bezug by plain equality, so only an exact number finds a row.
        return query.Where(w => w.AnlagenNr == bezug);
    }

    protected override void CreateZusaetzlichesMapping(IMappingExpression<WartungAnlage, DtoArchivBezug> mappingExpression, string bezug)
    {
        Logger.LogTrace("{Method} ({mappingExpression}, {bezug})", nameof(CreateZusaetzlichesMapping), mappingExpression, bezug);

        // Builds exactly three further references in fixed order, all of kind Adresse with a
        // constant remark, even when a Kuerzel field is empty.
        mappingExpression.ForMember(
            d => d.WeitereBezuege,
            opt => opt.MapFrom(
                b => new[]
                {
                    new DtoArchivBezugWeitere
                    {
                        Bemerkung = "Mieter-Adresse",
                        BezugArt = Bezugsart.Adresse,
                        BezugNummer = b.AdresseMieterKuerzel
                    },
                    new DtoArchivBezugWeitere
                    {
                        Bemerkung = "Pächter-Adresse",
                        BezugArt = Bezugsart.Adresse,
                        BezugNummer = b.AdressePaechterKuerzel
                    },
                    new DtoArchivBezugWeitere
                    {
                        Bemerkung = "Hausmeister-Adresse",
                        BezugArt = Bezugsart.Adresse,
                        BezugNummer = b.AdresseHausmeisterKuerzel
                    }
                }));
    }
}
