/*
 * Declares the public contract of checks around a Montageauftrag number: an async link check
 * returning bool, three Ensure guards (two synchronous, one async) and an async validation.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;

namespace Alvedor.Api.Service.Services.Montageauftrag.Contracts;

public interface IMontageAuftragHelperService
{
    Task<bool> CheckMontageauftragMitAuftragVerknuepftAsync(string vorgangsNummer);

    Task EnsureMontageauftragsNummerNochNichtVorhandenAsync(string montageauftragsnummer);

    void EnsureMontageauftragsNummerIsSet(string montageauftragsnummer);

    /// <summary>
    /// Takes the already loaded MontJourn entity together with the number it was looked up by.
    /// </summary>
    void EnsureMontageauftragVorhanden(string montageauftragsnummer, MontJourn entity);

    public Task ValidateMontageauftragAsync(string montageauftragnummer);
}
