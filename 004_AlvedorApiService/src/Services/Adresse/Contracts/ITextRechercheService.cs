/*
 * Contract that asynchronously updates the text search data for one address by its kuerzel.
 */
namespace Alvedor.Api.Service.Services.Adresse.Contracts
{
    public interface ITextRechercheService
    {
        Task UpdateTextRechercheAsync(string adressKuerzel);   
    }
}
