/*
 * Builds a list of personnel numbers from the PersonalBewertung set, each paired with its RegelAz
 * entries ordered newest GueltigAb first, using the injected context in one awaited query.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.Odv;
using Alvedor.Api.Service.Services.Odv.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Odv;

internal class OdvPersonalbewertungService : IOdvPersonalbewertungService
{
  private readonly ILogger<OdvPersonalbewertungService> _logger;
  private readonly IAlvedorContext _ctx;

  public OdvPersonalbewertungService(ILogger<OdvPersonalbewertungService> logger, IAlvedorContext ctx)
  {
    _logger = logger;
    _ctx = ctx;
  }

  /// <inheritdoc/>
  public async Task<IEnumerable<DtoPersonalbewertung>> LoadPersonalbewertungenAsync()
  {
    _logger.LogTrace("{Method} ()", nameof(LoadPersonalbewertungenAsync));

    // Distinct yields one DTO per PersNr, and the correlated subquery collects that number's rows;
    // the inner ToList is part of the projection, so it is materialized when ToListAsync runs.
    return await _ctx.PersonalBewertung.Select(p => p.PersNr).Distinct().Select(persNr =>
      new DtoPersonalbewertung
      {
        PersNr = persNr,
        RegelAz = _ctx.PersonalBewertung
            .Where(r => r.PersNr == persNr)
            .OrderByDescending(r => r.GueltigAb)
            .Select(r => new DtoRegelarbeitszeit
            {
              RegelAzId = r.RegelAzId,
              GueltigAb = r.GueltigAb
            })
            .ToList()
      }
      )
      .ToListAsync();
  }
}
