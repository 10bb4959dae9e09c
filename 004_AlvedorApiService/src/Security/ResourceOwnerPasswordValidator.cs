/*
 * Handles the identity server's password grant by passing the requesting client id, the user name
 * and the password to the account service. A returned user becomes a successful grant carrying its
 * subject id, the authentication method "password" and the user's claims.
 */
using System;
using System.Threading.Tasks;
using Alvedor.Api.Service.Services.Contracts;
using IdentityServer4.Models;
using IdentityServer4.Validation;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// Passwort-Grant des Identity-Servers: Anmeldung über <see cref="IAccountService"/> (Passwort und Lizenz).
/// Abgelehnte Anmeldung oder verweigerte Lizenz (beide <see cref="InvalidOperationException"/>) ergeben "invalid_grant".
/// </summary>
internal class ResourceOwnerPasswordValidator : IResourceOwnerPasswordValidator
{
    private readonly ILogger<ResourceOwnerPasswordValidator> _logger;
    private readonly IAccountService _accountService;

    public ResourceOwnerPasswordValidator(ILogger<ResourceOwnerPasswordValidator> logger, IAccountService accountService)
    {
        _logger = logger;
        _accountService = accountService;
    }

    public async Task ValidateAsync(ResourceOwnerPasswordValidationContext context)
    {
        try
        {
            // If the request or its client is missing, null is passed as the client id.
            var user = await _accountService.ValidateCredentialsAsync(context.Request?.Client?.ClientId, context.UserName, context.Password);
            context.Result = new GrantValidationResult(user.SubjectId.ToString(), "password", user.GetClaims());
        }
        catch (InvalidOperationException e)
        {
            // Only InvalidOperationException becomes invalid_grant, and its message is shown to
            // the caller. Any other exception leaves ValidateAsync unchanged.
            _logger.LogInformation("Anmeldung von {user} abgelehnt: {message}", context.UserName, e.Message);
            context.Result = new GrantValidationResult(TokenRequestErrors.InvalidGrant, e.Message);
        }
    }
}
