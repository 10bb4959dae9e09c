/*
 * Shared base for the search helpers, holding a hit limit of 30.
 */
namespace Alvedor.Api.Service.Services.Aktivitaet.Suche
{
    internal class AktivitaetenSucheHelperServiceBase
    {
        protected const int MaximaleTreffer = 30;
    }
}
