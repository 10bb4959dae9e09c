/*
 * Contract for getting a Debit/Kredit number for an address and Adressart, and for checking
 * whether a number is already assigned.
 */
using Alvedor.Api.Model.Values.Adresse;

namespace Alvedor.Api.Service.Services.Adresse.Contracts
{
    public interface IDebitKreditNummerService
    {
        Task<long> GetDebitKreditNummer(string adrNrGes, Adressart adressArt);
        Task<bool> CheckDebitKreditNummerVergeben(long debitKreditnummer, string adrNrGes, Adressart adressArt);
    }
}
