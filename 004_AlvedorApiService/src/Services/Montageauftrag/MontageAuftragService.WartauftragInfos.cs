/*
 * Fills the order-related print fields of the DTO from the first RegieWartung row whose ProjNr
 * equals the DTO's Vorgangsnr, and returns that row's HerkunftId. Only the needed columns are
 * queried, and the query has no ordering.
 */
using Alvedor.Api.Model.Entities.Regie;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Montageauftrag
{
    internal partial class MontageAuftragService
    {
        public async Task<int?> SetWartauftragInfosAsync(Dto.Montageauftrag.DtoMontageauftragDruckInfos montageauftragDruckInfos)
        {
            _logger.LogTrace("{Method} ({montageauftragDruckInfos})", "SetWartauftragInfosAsync", montageauftragDruckInfos);

            var res = await _ctx.RegieWartung.Where(m => m.ProjNr == montageauftragDruckInfos.Vorgangsnr)
                                            .Select(m => new
                                            {
                                                m.SachBearb
                                                , m.HerkunftId
                                                , m.ExterneAuftragsnr
                                                , m.InfoFuerMonteur
                                                , m.Info1
                                                , m.Info2
                                                , m.Info3
                                                , m.Auftraggeber
                                                , m.Detailbeschreibung
                                            })
                                            .FirstOrDefaultAsync();

            // If no row matches, the DTO stays unchanged and the method returns null.
            if (res != null)
            {
                montageauftragDruckInfos.AuftraggeberDruck = res.Auftraggeber;
                montageauftragDruckInfos.Sachbearbeiter = res.SachBearb;
                montageauftragDruckInfos.Info1 = res.Info1;
                montageauftragDruckInfos.Info2 = res.Info2;
                montageauftragDruckInfos.Info3 = res.Info3;
                montageauftragDruckInfos.InfoFuerMonteur = res.InfoFuerMonteur;
                montageauftragDruckInfos.Detailbeschreibung = res.Detailbeschreibung;

                // The external order number is stored in the DTO under the name ExtAuftragsNummer.
                montageauftragDruckInfos.ExtAuftragsNummer = res.ExterneAuftragsnr;
            }
            // HerkunftId is not written into the DTO and reaches the caller only as this return
            // value.
            return res?.HerkunftId;
        }
    }
}
