/*
 * Contract that creates an IAktivitaetenSucheHelperService search helper.
 */
namespace Alvedor.Api.Service.Services.Aktivitaet.Suche.Contracts
{
    public interface IAktivitaetenSucheHelperFactoryService
    {
        IAktivitaetenSucheHelperService CreateSucheHelper();
    }
}
