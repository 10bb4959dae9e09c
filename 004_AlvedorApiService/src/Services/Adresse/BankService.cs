/*
 * Resolves a bank reference from a DTO to a bank id. An id the DTO already carries is checked
 * against AdrBanken; otherwise a bank is matched by name and BIC, and if none matches a new
 * AdrBanken row is added to the context under a fresh id.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Adresse;

internal class BankService : IBankService
{
    private readonly ILogger<BankService> _logger;
    private readonly IAlvedorContext _ctx;
    /// <summary>
    /// Sentinel meaning no bank, returned for a null DTO, an unknown id or a missing bank name.
    /// </summary>
    private const int KeineBankValue = -1;

    public BankService(ILogger<BankService> logger, IAlvedorContext ctx)
    {
        _logger = logger;
        _ctx = ctx;
    }

    public async Task<int> TryAddBankAsync(DtoBank dtoBank)
    {
        _logger.LogTrace("{Method} ({bank})", nameof(TryAddBankAsync), dtoBank);
        var bankId = dtoBank?.BankId ?? KeineBankValue;
        if (bankId != KeineBankValue)
        {
            if (!await BankIdValide(bankId))
            {
                bankId = KeineBankValue;
                return bankId;
            }
            return bankId;
        }

        if (dtoBank is null || string.IsNullOrEmpty(dtoBank.Bank))
        {
            return KeineBankValue;
        }
        
        // FirstOrDefaultAsync yields 0 when no row matches both name and BIC, so 0 is read as not
        // found below.
        var bankIdBackend = await _ctx.AdrBanken.Where(b => b.Bank == dtoBank.Bank && b.BIC == dtoBank.Bic).Select(o => o.BankId).FirstOrDefaultAsync();
        
        if (bankIdBackend != default)
        {
            bankId = bankIdBackend;
            return bankId;
        }

        // The context value is incremented before use, so 41 gives BankId 42; the entity is only
        // added to the context, and this method makes no SaveChanges call.
        bankId = await _ctx.GetNextBankIdAsync();
        var backendBank = new AdrBanken
        {
            BankId = ++bankId,
            Bank = dtoBank.Bank,
            BIC = dtoBank.Bic
        };
        _ctx.AdrBanken.Add(backendBank);
        return backendBank.BankId;
    }

    private async Task<bool> BankIdValide(int bankId)
    {
        _logger.LogTrace("{Method} ({bankId})", nameof(BankIdValide), bankId);

        var rec = await _ctx.AdrBanken.Where(b => b.BankId == bankId).FirstOrDefaultAsync();
        return rec is not null;
    }
}
