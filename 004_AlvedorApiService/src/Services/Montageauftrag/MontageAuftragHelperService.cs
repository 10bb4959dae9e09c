/*
 * Checks and enforces rules about assembly orders stored in the MontJourn journal table of the
 * shared context. The lookup methods query by order number or by process number. The Ensure
 * methods throw exceptions with German messages when a rule fails. The async checks call
 * EnsureMontageauftragsNummerIsSet first, so an empty number is rejected before any database query
 * runs.
 */
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Montageauftrag
{
    internal class MontageAuftragHelperService : IMontageAuftragHelperService
    {
        private readonly IAlvedorContext _ctx;
        private readonly ILogger<MontageAuftragHelperService> _logger;

        public MontageAuftragHelperService(IAlvedorContext ctx, ILogger<MontageAuftragHelperService> logger)
        {
            _ctx = ctx;           
            _logger = logger;
        }

        /// <summary>
        /// Reads only the id of the first journal row whose VorgangsNr matches. If no row matches,
        /// FirstOrDefaultAsync yields the default 0, so the result is false. A null or empty number
        /// returns false without querying.
        /// </summary>
        public async Task<bool> CheckMontageauftragMitAuftragVerknuepftAsync(string vorgangsNummer)
        {
            _logger.LogTrace("{Method} ({vorgangsNummer})", nameof(CheckMontageauftragMitAuftragVerknuepftAsync), vorgangsNummer);

            if (string.IsNullOrEmpty(vorgangsNummer))
            {
                return false;
            }

            return await _ctx.MontJourn
                .Where(a => a.VorgangsNr == vorgangsNummer)
                .Select(a => a.MontJournId)
                .FirstOrDefaultAsync() > 0;
        }

        /// <summary>
        /// An empty number raises AlvedorInvalidOperationException before the query runs. A number
        /// that already exists raises AlvedorDataException instead, so callers can tell a missing
        /// input from a duplicate.
        /// </summary>
        public async Task EnsureMontageauftragsNummerNochNichtVorhandenAsync(string montageauftragsnummer)
        {
            _logger.LogTrace("{Method} ({vorgangsNummer})", nameof(EnsureMontageauftragsNummerNochNichtVorhandenAsync), montageauftragsnummer);

            EnsureMontageauftragsNummerIsSet(montageauftragsnummer);

            if (null != await _ctx.MontJourn
                .Where(a => a.Montageauftragsnummer == montageauftragsnummer)
                .FirstOrDefaultAsync())
            {
                throw new AlvedorDataException("Die Montageauftragsnummer '" + montageauftragsnummer + "' ist bereits vergeben!");
            }
        }

        public void EnsureMontageauftragsNummerIsSet(string montageauftragsnummer)
        {
            _logger.LogTrace("{Method} ({montageauftragsnummer})", nameof(EnsureMontageauftragsNummerIsSet), montageauftragsnummer);

            if (string.IsNullOrEmpty(montageauftragsnummer))
            {
                throw new AlvedorInvalidOperationException("Es wurde keine Montageauftragsnummer angegeben!");
            }
        }

        /// <summary>
        /// The number is used only in the message. The caller loads the entity, and this method
        /// throws only when that entity is null.
        /// </summary>
        public void EnsureMontageauftragVorhanden(string montageauftragsnummer, MontJourn? entity)
        {
            _logger.LogTrace("{Method} ({montageauftragsnummer}, {entity})", nameof(EnsureMontageauftragVorhanden), montageauftragsnummer, entity);

            if (null == entity)
            {
                throw new AlvedorInvalidOperationException("Der Montageauftrag '" + montageauftragsnummer + "' ist nicht vorhanden oder noch nicht angelegt!");
            }
        }

        /// <summary>
        /// The projection loads just MontJournId and Status into a new MontJourn. Here the result
        /// is used only for the null check, so a missing order throws through
        /// EnsureMontageauftragVorhanden.
        /// </summary>
        public async Task ValidateMontageauftragAsync(string montageauftragnummer)
        {
            _logger.LogTrace("{Method} ({montageauftragnummer})", nameof(ValidateMontageauftragAsync), montageauftragnummer);

            EnsureMontageauftragsNummerIsSet(montageauftragnummer);

            var auftrag = await _ctx.MontJourn
                .Where(m => m.Montageauftragsnummer == montageauftragnummer)
                .Select(m => new MontJourn {MontJournId = m.MontJournId, Status = m.Status })
                .FirstOrDefaultAsync();

            EnsureMontageauftragVorhanden(montageauftragnummer, auftrag);
        }
    }
}
