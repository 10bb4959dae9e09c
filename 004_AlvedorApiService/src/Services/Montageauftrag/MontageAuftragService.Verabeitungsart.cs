/*
 * Declares a nested enum of the service with two processing kinds, RegieWartung and Projekt, fixed
 * at the numeric values 0 and 1.
 */
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Service.Services.Montageauftrag
{
    internal partial class MontageAuftragService : IMontageAuftragService
    {
        internal enum Verabeitungsart
        {
            RegieWartung = 0,
            Projekt = 1
        }
    }
}
