namespace Alvedor.Api.Service.Enums.MobilerMonteur
{
    public enum LogbuchStatus
    {
        /// <summary>
        /// Values are explicit and sparse, so never renumber them. AnClientUebertragen (4711) sorts
        /// after every other member by value.
        /// </summary>
        AuftragAngelegt = 0,
        Uebertragen = 1,
        Delegiert = 2,
        /// <summary>
        /// Montageauftrag erfolgt rückmeldung am anderen Client (Orbis/ALVEDOR-Online/Deskop)
        /// </summary>
        AuftragAbgeschlossen = 400,
        /// <summary>
        /// Mobiler Monteur hat den Auftrag rückgemeldet
        /// </summary>
        AuftragRueckgemeldet = 500,
        /// <summary>
        /// Übertragung an einen anderen Client erfolgt 
        /// </summary>
        AnClientUebertragen = 4711,
        AbschlussinfosUebertragen = 600,
        AuftragZurueckgesetzt = 610,
        AnhangartGeloescht = 620
    }
}
