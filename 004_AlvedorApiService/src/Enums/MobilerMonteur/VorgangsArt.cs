namespace Alvedor.Api.Service.Enums.MobilerMonteur
{
    /// <summary>
    /// Kommt von der MobMon DB: Montageaktuell.Vorgangsart 
    /// </summary>
    public enum VorgangsArt
    {
        /// <summary>
        /// Value 2 is Anlage here but Wartungsauftrag in the LieferscheinApp enum of the same name.
        /// </summary>
        Regie,
        Projekt,
        Anlage
    }
}
