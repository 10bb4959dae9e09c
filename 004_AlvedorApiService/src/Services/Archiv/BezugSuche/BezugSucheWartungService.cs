/*
 * Finds the plant number of a maintenance order by matching its order number in WartAuftraege and
 * projecting only AnlagenNr, so the database returns a single column.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Service.Services.Archiv.BezugSuche.Contracts;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheWartungService : IBezugSucheWartungService
{
    private readonly ILogger<BezugSucheWartungsvertrag> _logger;
    private readonly IAlvedorContext _context;

    public BezugSucheWartungService(
        ILogger<BezugSucheWartungsvertrag> logger,
        IAlvedorContext context)
    {
        _logger = logger;
        _context = context;
    }

    public Task<string?> GetWartungAnlagenNummerAsync(string wartungsauftragnummer)
    {
        _logger.LogTrace("{Method} ({wartungsauftragnummer})", nameof(GetWartungAnlagenNummerAsync), wartungsauftragnummer);
        // The query task is returned unawaited; FirstOrDefaultAsync yields null when no order
        // matches, and with several matches no ordering decides which row is returned.
        return _context.WartAuftraege
            .Where(w => w.AuftragsNr == wartungsauftragnummer)
            .Select(w => w.AnlagenNr)
            .FirstOrDefaultAsync();
    }
}
