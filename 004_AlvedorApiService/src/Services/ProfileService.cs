/*
 * Backs IdentityServer's profile hooks with subject rows stored as JSON claim arrays in the
 * persisted-grant database. Both public methods first turn the principal's subject id into a Guid
 * through TryGetSubjectId and do nothing further if that fails. Profile requests load the matching
 * row, deserialize its claims and hand them to the request context. Activity checks treat a
 * subject as active when its row exists and holds non-blank serialized claims.
 */
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Alvedor.Identity.Storage.Database;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services;

internal class ProfileService : IProfileService
{
    /// <summary>
    /// Json.NET builds instances through this single public constructor, matching JSON properties
    /// such as type, value and issuer to its parameter names.
    /// </summary>
    private class SerializableClaim : Claim
    {
        public SerializableClaim(string type, string value, string valueType, string issuer, string originalIssuer)
            : base(type, value, valueType, issuer, originalIssuer)
        {
        }
    }

    #region Fields

    private readonly ILogger<ProfileService> _logger;
    private readonly PersistedGrantDbContext _persistedGrantDbContext;

    #endregion

    #region Constructors

    public ProfileService(ILogger<ProfileService> logger, PersistedGrantDbContext persistedGrantDbContext)
    {
        _logger = logger;
        _persistedGrantDbContext = persistedGrantDbContext ?? throw new AlvedorServerConfigurationException("persistedGrantDbContext is null.");
    }

    #endregion

    #region Public Methods

    public async Task GetProfileDataAsync(ProfileDataRequestContext context)
    {
        _logger.LogTrace("{Method}({subject})", nameof(GetProfileDataAsync), context.Subject);

        if (TryGetSubjectId(context.Subject, out var subjectId))
        {
            // SingleOrDefaultAsync returns null when no row has this Id, which the check below
            // handles.
            var subjectCache = await _persistedGrantDbContext.Subjects.SingleOrDefaultAsync(s => s.Id == subjectId);

            if (subjectCache != null)
            {
                var claims = JsonConvert.DeserializeObject<SerializableClaim[]>(subjectCache.SerializedClaims);
                if (claims != null)
                {
                    // Only type and value are copied, so issuer and value type are dropped.
                    // AddRequestedClaims keeps just the claim types the client asked for.
                    context.AddRequestedClaims(claims.Select(c => new Claim(c.Type, c.Value)));
                }
            }
        }
    }

    public async Task IsActiveAsync(IsActiveContext context)
    {
        _logger.LogTrace("{Method}({subject})", nameof(IsActiveAsync), context.Subject);

        if (TryGetSubjectId(context.Subject, out var subjectId))
        {
            var subjectCache = await _persistedGrantDbContext.Subjects.FindAsync(subjectId);

            // A missing row or a blank SerializedClaims both give false. When the subject id is
            // not a Guid, IsActive keeps whatever value it already had.
            context.IsActive = !string.IsNullOrWhiteSpace(subjectCache?.SerializedClaims);
        }
    }

    #endregion

    #region Private Methods
    private bool TryGetSubjectId(ClaimsPrincipal principal, out Guid subjectId)
    {
        _logger.LogTrace("{Method}({principal}, out subjectId)", nameof(TryGetSubjectId), principal?.GetSubjectId());

        // The out value must be set before the early return.
        subjectId = Guid.Empty;

        if (principal == null)
        {
            return false;
        }

        // A sub claim such as "abc" fails to parse and gives false.
        return Guid.TryParse(principal.GetSubjectId(), out subjectId);
    }
    #endregion
}
