namespace Alvedor.Api.Service.Services.Montageauftrag;

using global::AutoMapper;
using global::AutoMapper.QueryableExtensions;
using Dto;
using Extensions.MappingExpressionExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Position;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Dto.Wartungswesen;
using DtoTermin = Alvedor.Api.Service.Dto.Termin.DtoTermin;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Linq.Expressions;

internal partial class MontageAuftragService : IMontageAuftragService
{
    public async Task SavePositionsAsync(int montJournId, string montageauftragsnummer, Verabeitungsart verabeitungsart, IEnumerable<PositionBase> positionen)
    {
        _logger.LogTrace("{Method} ({montJournId}, {vorgangsnummer}, {verabeitungsart}, {positionen})", nameof(SavePositionsAsync), montJournId, montageauftragsnummer, verabeitungsart, positionen);

        try
        {
            foreach (var sourcePos in positionen)
            {
                var poskey = _positionHelper.CreateNewPoskey(sourcePos.PosTitel, sourcePos.PosNr, sourcePos.PosUNr, montageauftragsnummer);

                MontJournPos montageauftragPosition = sourcePos.PosSaKZ.ToUpper() switch
                {
                    "P" => new MontJournPosPosition(),
                    "T" => new MontJournPosTitel(),
                    "B" => new MontJournPosTextposition(),
                    "Z" => new MontJournPosZuschlag(),
                    _ => throw new ArgumentOutOfRangeException(nameof(sourcePos.PosSaKZ), sourcePos.PosSaKZ, "Poitionsart konnte nicht bestimmt werden.")
                };

                montageauftragPosition.PosKey = poskey;
                montageauftragPosition.PosProj = montageauftragsnummer;
                montageauftragPosition.MontJournId = montJournId;
                montageauftragPosition.PosKeyORG = sourcePos.PosKey;
                montageauftragPosition.PosMenge = sourcePos.PosMenge;
                montageauftragPosition.PosAufmMenge = sourcePos.PosAufmMenge;
                montageauftragPosition.PosPEinh = sourcePos.PosPEinh;
                montageauftragPosition.PosMatM = sourcePos.PosMatM;
                montageauftragPosition.PosMatZ = sourcePos.PosMatZ;
                montageauftragPosition.PosMat = sourcePos.PosMat;
                montageauftragPosition.PosZubM = sourcePos.PosZubM;
                montageauftragPosition.PosZubZ = sourcePos.PosZubZ;
                montageauftragPosition.PosZub = sourcePos.PosZub;
                montageauftragPosition.PosLohnW = sourcePos.PosLohnW;
                montageauftragPosition.PosLohnB = sourcePos.PosLohnB;
                montageauftragPosition.PosLohnM = sourcePos.PosLohnM;
                montageauftragPosition.PosLohn = sourcePos.PosLohn;
                montageauftragPosition.PosEP = sourcePos.PosEP;
                montageauftragPosition.PosGP = sourcePos.PosGP;
                montageauftragPosition.PosAZtWNetto = sourcePos.PosAZtWNetto;
                montageauftragPosition.PosNMatM = sourcePos.PosNMatM;
                montageauftragPosition.PosNMatZ = sourcePos.PosNMatZ;
                montageauftragPosition.PosNMat = sourcePos.PosNMat;
                montageauftragPosition.PosNZubM = sourcePos.PosNZubM;
                montageauftragPosition.PosNZubZ = sourcePos.PosNZubZ;
                montageauftragPosition.PosNZub = sourcePos.PosNZub;
                montageauftragPosition.PosVK1 = sourcePos.PosVK1;
                montageauftragPosition.PosVK2 = sourcePos.PosVK2;
                montageauftragPosition.PosVK3 = sourcePos.PosVK3;
                montageauftragPosition.PosBrutto = sourcePos.PosBrutto;
                montageauftragPosition.PosAZtW = sourcePos.PosAZtW;
                montageauftragPosition.PosAZtB = sourcePos.PosAZtB;
                montageauftragPosition.PosAZt = sourcePos.PosAZt;
                montageauftragPosition.PosMwst = sourcePos.PosMwst;
                montageauftragPosition.PosDatErfas = sourcePos.PosDatErfas;
                montageauftragPosition.PosDatAend = sourcePos.PosDatAend;
                montageauftragPosition.PosDatKalk = sourcePos.PosDatKalk;
                montageauftragPosition.PosTitel = sourcePos.PosTitel;
                montageauftragPosition.PosNr = sourcePos.PosNr;
                montageauftragPosition.PosUNr = sourcePos.PosUNr;
                montageauftragPosition.PosSaKZ = sourcePos.PosSaKZ;
                montageauftragPosition.PosZsKZ = sourcePos.PosZsKZ;
                montageauftragPosition.PosTexKZ = sourcePos.PosTexKZ;
                montageauftragPosition.PosArtNr = sourcePos.PosArtNr;
                montageauftragPosition.PosEinh = sourcePos.PosEinh;
                montageauftragPosition.PosText1 = sourcePos.PosText1;
                montageauftragPosition.PosText2 = sourcePos.PosText2;
                montageauftragPosition.PosLText = sourcePos.PosLText;
                montageauftragPosition.PosZTab = sourcePos.PosZTab;
                montageauftragPosition.PosKalkMerk = sourcePos.PosKalkMerk;
                montageauftragPosition.PosVonErfas = sourcePos.PosVonErfas;
                montageauftragPosition.PosVonAend = sourcePos.PosVonAend;
                montageauftragPosition.PosVerarb = sourcePos.PosVerarb;
                montageauftragPosition.BruttoByIncl = sourcePos.BruttoByIncl;
                montageauftragPosition.UPosDrucken = sourcePos.UPosDrucken != 0;
                montageauftragPosition.PosNachlass = sourcePos.PosNachlass;
                montageauftragPosition.DelNotiz = sourcePos.DelNotiz;
#if OTHER_VERSION // PosBild gibt es in keiner Positionstabelle (Bilder stehen in PosBilder)
                montageauftragPosition.PosBild = sourcePos.PosBild;
#endif
                montageauftragPosition.LtDrucken = sourcePos.LtDrucken != 0;
                montageauftragPosition.PosInfo = sourcePos.PosInfo;
                montageauftragPosition.CheckDateORG = sourcePos.CheckDate;

                switch (verabeitungsart)
                {
                    case Verabeitungsart.RegieWartung:
                        montageauftragPosition.SerienNrGUID = sourcePos.SerienNrGUID;

                        var regiePos = (RegiePos)sourcePos;

                        montageauftragPosition.PosSaNT = regiePos.PosSaNT;
                        montageauftragPosition.PosKoArt = regiePos.PosKoArt;
                        montageauftragPosition.PosSaSZ = regiePos.PosSaSZ;
                        montageauftragPosition.PosAZtEH = regiePos.PosAztEh;
                        montageauftragPosition.LvSeite = regiePos.LvSeite;
                        montageauftragPosition.FkVertragId = regiePos.FkVertragId;
                        break;
                    default:
                        montageauftragPosition.PosSaNT = ((Position)sourcePos).PosSaNT;
                        montageauftragPosition.PosKoArt = ((Position)sourcePos).PosKoArt;
                        montageauftragPosition.PosSaSZ = ((Position)sourcePos).PosSaSZ;
                        montageauftragPosition.PosAZtEH = ((Position)sourcePos).PosAztEh;
                        montageauftragPosition.LvSeite = ((Position)sourcePos).LvSeite;
                        break;
                }

                _ctx.MontJournPos.Add(montageauftragPosition);
            }

            await _ctx.SaveChangesAsync();
        }
        catch (DbUpdateException e)
        {
            throw new AlvedorInvalidOperationException($"Montageauftragspositionen mit der MontJournId {montJournId} konnten nicht angelegt werden.", e);
        }
    }

    public async Task<IQueryable<MontJourn>> CreateSearchQueryAsync(string searchTerm)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(CreateSearchQueryAsync), searchTerm);

        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            return null;
        }

        var rechtLevel = await _rechtService.LoadRechtByIdAsync(Recht.MontageauftragOeffnenAusSuche);
        if (rechtLevel.Level < RechtLevel.Lesen)
        {
            return null;
        }

        var result = _ctx.MontJourn.AsQueryable();
        result = searchTerm.Split(" ").Aggregate(result, (current, term) => current.Where(p =>
            p.Montageauftragsnummer.Contains(term) ||
            p.Betreff.Contains(term) ||
            p.Adresse.AdrNrGes.Contains(term) ||
            p.Adresse.Name.Contains(term) ||
            p.Adresse.Strasse.Contains(term) ||
            p.Adresse.Zusatz.Contains(term) ||

            p.RechnungsAdresse.AdrNrGes.Contains(term) ||
            p.RechnungsAdresse.Name.Contains(term) ||
            p.RechnungsAdresse.Strasse.Contains(term) ||
            p.RechnungsAdresse.Zusatz.Contains(term) ||
            p.ExtAuftragsNummer.Contains(term) ||
            p.AuftrGeber.Contains(term) ||
            p.Kategorie.KategorieBez.Contains(term) ||
            p.VorgangsNr.Contains(term)
        ));

        return result;
    }

    private async Task<DtoTermin> GetAktuellstenWartungAuftragTerminDruckInfosAsync(string vorgangsNr)
    {
        _logger.LogTrace("{Method} ({vorgangsNr})", nameof(GetAktuellstenWartungAuftragTerminDruckInfosAsync), vorgangsNr);

        var mapperConfiguration = _mapperconfigurationFactory.Create(cfg =>
        {
            cfg.MapTermin<DtoTermin>();
            cfg.MapTerminTeilnehmer();
        });
        var monstrgTermin = await _ctx.MontStrgTermine.Where(m => !string.IsNullOrEmpty(vorgangsNr) && m.WartTerminNr == vorgangsNr)
            .OrderByDescending(m => m.TerminVon)
            .ProjectTo<DtoTermin>(mapperConfiguration)
            .FirstOrDefaultAsync();
        return monstrgTermin;
    }

    private async Task SetIntervallInfosAsync(DtoMontageauftragDruckInfos montageauftragDruckInfos, int? herkunftId)
    {
        _logger.LogTrace("{Method} ({montageauftragDruckInfos}, {intervallId})", nameof(SetIntervallInfosAsync), montageauftragDruckInfos, herkunftId);

        if (montageauftragDruckInfos.WartungsanlagenNr != null && herkunftId != null)
        {
            var intervalle = (await _wartungIntervallService.LoadIntervalleAsync(montageauftragDruckInfos.WartungsanlagenNr)).ToList();

            if (intervalle.Any())
            {
                var offeneIntervalle = intervalle.Where(i => i.NaechsteWartungFaelligAm >= DateTime.Now).ToList();

                if (offeneIntervalle.Any())
                {
                    var nachsterIntervall = offeneIntervalle.OrderBy(i => i.NaechsteWartungFaelligAm).First();
                    montageauftragDruckInfos.NaechsterTermin = nachsterIntervall.NaechsteWartungFaelligAm?.ToShortDateString();
                }

                montageauftragDruckInfos.IntervallSelekt = intervalle.FirstOrDefault(i => i.Id == herkunftId)?.Selekt;
            }
        }
    }

    private async Task SetMonteurNamenAsync(DtoMontageauftragDruckInfos montageauftragDruckInfos)
    {
        _logger.LogTrace("{Method} ({montageauftragDruckInfos})", nameof(SetMonteurNamenAsync), montageauftragDruckInfos);

        if (montageauftragDruckInfos.MontStrgTermin != null)
        {
            var teilnehmerPeronalnummern = montageauftragDruckInfos.MontStrgTermin.MontStrgPers
                .Where(p => p.PersArt == Persart.AusKomponenteSoftENP)
                .Select(teilnehmer => Convert.ToInt32(teilnehmer.PersNr)).ToList();
            var teilnehmerNamen = await _personalHelper.GetPersonalnamenAsync(teilnehmerPeronalnummern);
            foreach (var (_, name) in teilnehmerNamen.ToList())
            {
                montageauftragDruckInfos.NameMonteur += name + ";";
            }
        }
    }

    private async Task SetMonteurnamenInclPersonalnummernAsync(DtoMontageauftragDruckInfos montageauftragDruckInfos)
    {
        _logger.LogTrace("{Method} ({montageauftragDruckInfos})", nameof(SetMonteurnamenInclPersonalnummernAsync), montageauftragDruckInfos);

        if (montageauftragDruckInfos.MontStrgTermin != null)
        {
            var teilnehmerPeronalnummern = montageauftragDruckInfos.MontStrgTermin.MontStrgPers
                .Where(p => p.PersArt == Persart.AusKomponenteSoftENP)
                .Select(teilnehmer => Convert.ToInt32(teilnehmer.PersNr)).ToList();
            var teilnehmerNamenInklPersonalnummern = await _personalHelper.GetPersonalnamenAsync(teilnehmerPeronalnummern);
            foreach (var (personalnummer, name) in teilnehmerNamenInklPersonalnummern.ToList())
            {
                montageauftragDruckInfos.MonteurInklPersNr += $"{name} ({personalnummer});";
            }
        }
    }

    private void SetMessdaten(IList<DtoMessdaten> messdaten, DtoMontageauftragDruckInfos montageauftrag)
    {
        _logger.LogTrace("{Method} ({messdaten}, {montageauftrag})", nameof(SetMessdaten), messdaten, montageauftrag);

        string linie = string.Empty;
        string last = string.Empty;
        var nr = 0;
        foreach (var messdatum in messdaten.OrderByDescending(m => m.Datum))
        {
            linie = $@"{linie}{Messdatum}{messdatum.Datum?.ToShortDateString()} /" +
                    $"[{messdatum.MesswertTyp01}]: {messdatum.Messwert01} / " +
                    $"[{messdatum.MesswertTyp02}]: {messdatum.Messwert02} / " +
                    $"[{messdatum.MesswertTyp03}]: {messdatum.Messwert03} / " +
                    $"[{messdatum.MesswertTyp04}]: {messdatum.Messwert04} / " +
                    $"[{messdatum.MesswertTyp05}]: {messdatum.Messwert05} / " +
                    $"[{messdatum.MesswertTyp06}]: {messdatum.Messwert06} / " +
                    $"[{messdatum.MesswertTyp07}]: {messdatum.Messwert07} / " +
                    $"[{messdatum.MesswertTyp08}]: {messdatum.Messwert08} / " +
                    $"[{messdatum.MesswertTyp09}]: {messdatum.Messwert09} / " +
                    $"[{messdatum.MesswertTyp10}]: {messdatum.Messwert10} / \r\n";
            linie = linie.Replace($@"[]:  / ", "");

            if (nr == 0)
            {
                last = linie;
            }

            ++nr;
        }

        montageauftrag.MessdatenKomplett = linie;
        montageauftrag.Messdaten = last;
    }

    private async Task WriteVorgangPositionenToMontageauftragAsync(int montJournId, string vorgangsnummer, Vorgangsart vorgangsart, string montageauftragsnummer, IList<string> druckumfangPositionen)
    {
        _logger.LogTrace("{Method} ({montJournId}, {vorgangsnummer}, {vorgangsart}, {druckumfangPositionen})", nameof(WriteVorgangPositionenToMontageauftragAsync), montJournId, vorgangsnummer, vorgangsart, druckumfangPositionen);

        if (vorgangsart != Vorgangsart.Projekt && vorgangsart != Vorgangsart.Regie &&
            vorgangsart != Vorgangsart.Wartung)
        {
            return;
        }

        await DeleteExistingPositionenFromMontageauftragAsync(montJournId);

        switch (vorgangsart)
        {
            case Vorgangsart.Regie:
                await WritePositionenRegieWartungsauftragAsync(montJournId, vorgangsnummer, montageauftragsnummer, druckumfangPositionen);
                break;
            case Vorgangsart.Wartung:
                await WritePositionenRegieWartungsauftragAsync(montJournId, vorgangsnummer, montageauftragsnummer, druckumfangPositionen);
                break;
            case Vorgangsart.Projekt:
                await WritePositionenProjektAsync(montJournId, vorgangsnummer, montageauftragsnummer, druckumfangPositionen);
                break;
            default:
                throw new AlvedorArgumentException($"Vorgangsart {vorgangsart} wird nicht unterstützt!", nameof(vorgangsart));
        }
    }
}
