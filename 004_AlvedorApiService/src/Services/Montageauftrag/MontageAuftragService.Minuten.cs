/*
 * Builds the expression tree that converts a journal position's work time into minutes based on
 * its unit code, for use in mapping configuration.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Position;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using LinqKit;
using System.Linq.Expressions;
using Alvedor.Api.Model.Entities.Regie;

namespace Alvedor.Api.Service.Services.Montageauftrag
{
    internal partial class MontageAuftragService : IMontageAuftragService
    {
        /// <summary>
        /// Minutes pass through unchanged, hours are multiplied by 60, and the third unit is
        /// divided by 100 first, so 200 gives 120; any other code returns the raw value, and a null
        /// time becomes 0.
        /// </summary>
        internal static Expression<Func<MontJournPos, decimal>> GetMinutenExpression() =>
            m => m.PosAZtEH == PosAztEhMinuten ? (decimal)m.PosAZt.GetValueOrDefault() :
                 m.PosAZtEH == PosAztEhStunden ? (decimal)(m.PosAZt.GetValueOrDefault() * 60) :
                 m.PosAZtEH == PosAztEhArbEhn ? (decimal)((m.PosAZt.GetValueOrDefault() / 100) * 60) :
                 (decimal)m.PosAZt.GetValueOrDefault();
    }
}
