/*
 * Rates plain passwords, supplies warning texts for short and weak ones, and reports
 * asynchronously whether a strong password is required.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvedor.Api.Service.Enums.Security;

namespace Alvedor.Api.Service.Security.Contracts
{
    internal interface IPasswordSecurityLevelService
    {
        PasswordSecurityLevel CheckSecurityLevel(string plainPassword);

        string TooShortWarning { get; }
        IEnumerable<string> TooWeakWarnings { get; }

        Task<bool> GetStrongPasswordIsRequiredAsync();
    }
}
