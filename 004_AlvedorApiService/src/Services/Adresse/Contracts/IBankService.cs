using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Services.Adresse.Contracts
{
    /// <summary>
    /// Service abstracting all operations for Banken
    /// </summary>
    internal interface IBankService
    {
        /// <summary>
        /// Tries to add another <see cref="DtoBank" />, if no identical bank exists in database.
        /// If possible, validations regarding existance by <see cref="DtoBank.Bankleitzahl"/> are performed.
        /// Returns the existing <see cref="DtoBank.Id" />, if <see cref="DtoBank.Bankleitzahl"/> is already maintained.
        /// </summary>
        /// <param name="dtoBank"></param>
        /// <returns>Returns id of existing bank or newly added.</returns>
        Task<int> TryAddBankAsync(DtoBank dtoBank);
    }
}
