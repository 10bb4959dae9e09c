/*
 * Access-denied error for address or project restrictions, with a fixed German text for each
 * Zugriff value.
 */
namespace Alvedor.Api.Shared.Exceptions;

public class AlvedorZugriffVerweigertException : AlvedorUnauthorizedAccessException
{
    public AlvedorZugriffVerweigertException(Zugriff art)
    {
        // Message is a get-only override set here, so the base Messagetext is not used; any
        // Zugriff other than Adresse or Projekt gives an empty message.
        Message = art switch
        {
            Zugriff.Adresse => "Zugriff aufgrund fehlender Berechtigung auf die Adresse verweigert (geblockt durch den beschränkten Adresszugriff).",
            Zugriff.Projekt => "Zugriff aufgrund fehlender Berechtigung auf das Projekt verweigert (geblockt durch den beschränkten Projektzugriff).",
            _ => ""
        };
    }

    public override string Message { get; }
}

public enum Zugriff
{
    Adresse,
    Projekt,
    Archiv,
    Aktivitaet,
    // Archiv: fehlendes Recht, fehlendes Verzeichnisrecht, fehlendes Schreibrecht
    Recht,
    Verzeichnis,
    Schreibrecht,
    // Aktivitäten: anderer Name der fehlenden Berechtigung auf die Aktivitätenart
    KeinerWeg = Aktivitaet
}
