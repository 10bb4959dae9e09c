namespace Alvedor.Api.Service.Enums.Montageauftrag;

/// <summary>
/// Übertragungsart eines Anhangs (MontJournBase64Items.UebertragungsArt) an den mob. Monteur.
/// </summary>
public enum UebertragungsArt
{
    /// <summary>Nur vom Server an den mob. Monteur übertragen, wird nach der Rückmeldung gelöscht.</summary>
    OneWay = 1
}
