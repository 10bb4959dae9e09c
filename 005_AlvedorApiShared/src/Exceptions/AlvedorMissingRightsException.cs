/*
 * Builds German access-denied texts for a missing right, either per access area or per Recht with
 * its numeric ID and both levels.
 */
using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Shared.Exceptions;

public class AlvedorMissingRightsException : AlvedorUnauthorizedAccessException
{
    /// <summary>
    /// Uses the parameterless base, so only Archiv and Aktivitaet (or its alias KeinerWeg) get a
    /// text; for other Zugriff values Messagetext stays null and Message falls back to the default
    /// base text.
    /// </summary>
    public AlvedorMissingRightsException(Zugriff zugriff, RechtLevel aktuellesRechtLevel, RechtLevel benoetigtesRechtLevel)
    {
        Messagetext = zugriff switch
        {
            Zugriff.Archiv => $"Zugriff auf Archivverzeichnis verweigert (benötigtes Recht: {benoetigtesRechtLevel}, aktuelles Recht: {aktuellesRechtLevel})",
            Zugriff.Aktivitaet => $"Zugriff auf Aktivitätenart verweigert (benötigtes Recht: {benoetigtesRechtLevel}, aktuelles Recht: {aktuellesRechtLevel})",
            _ => Messagetext
        };
    }

    /// <summary>
    /// Passes the text to the base, so Messagetext stays null and the base message is used.
    /// </summary>
    public AlvedorMissingRightsException(Recht benoetigtesRecht, RechtLevel aktuellesRechtLevel, RechtLevel benoetigtesRechtLevel)
        : base($"Zugriff auf Recht {benoetigtesRecht} (ID {(int)benoetigtesRecht}) verweigert (benötigtes Recht: {benoetigtesRechtLevel}, aktuelles Recht: {aktuellesRechtLevel})")
    {
    }
}
