/*
 * Public contract for the address assignments of an Anlage. It loads assignments and the Rechnung
 * address, deletes user or primary assignments, applies change actions and writes addresses back.
 * Every member identifies the Anlage by an Anlagenart and anlagenNr pair.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Enums.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungAdressService
{
    Task<IEnumerable<DtoAdresszuordnung>> LoadAdresszuordnungAsync(Anlagenart anlagenart, string anlagenNr);

    Task<DtoAdresse> LoadRechnungAdresseAsync(Anlagenart anlagenart, string anlagenNr);

    Task DeleteAdressBenutzerZuordnungAsync(Anlagenart anlagenart, string anlagenNr, int id);

    Task DeleteAdressPrimaerZuordnungAsync(
        Anlagenart anlagenart,
        string anlagenNr,
        WartungsadresseStandardrollen adressart
    );

    Task ChangeAdresszuordnungAsync(
        Anlagenart anlagenart,
        string anlagenNr,
        int adresszuordnungId,
        IEnumerable<DtoAdresszuordnungChangeAction> actions
    );

    /// <summary>
    /// The three address Kuerzel are nullable, so a caller can pass only some of them. Here the
    /// Anlagenart and anlagenNr come last instead of first.
    /// </summary>
    Task AdressenInVertraegeZurueckschreibenAsync(
        string? adressKuerzelRechnung,
        string? adressKuerzelAnlage,
        string? adressKuerzelEigentuemer,
        Anlagenart anlagenart,
        string anlagenNr
    );
}
