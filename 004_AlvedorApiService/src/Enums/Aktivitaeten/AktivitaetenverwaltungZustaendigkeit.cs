using System.ComponentModel.DataAnnotations;

namespace Alvedor.Api.Service.Enums.Aktivitaeten
{
    /// <summary>
    /// Kommt von AktivitaetenDevExGridRows.ssf - Werte müssen im Sinne Abwärtskompatibilät bleiben
    /// </summary>
    public enum ZustaendigkeitAktivitaetenVerwaltung
    {
        /// <summary>
        /// Zuständigkeit: Info und zuständig
        /// </summary>
        [Display(Name = "Zuständigkeit: Info und zuständig", Order = 0)]
        ZurInfoUndZustaendig,
        /// <summary>
        /// Zustaendigkeit: Info
        /// </summary>
        [Display(Name = "Zuständigkeit: Info", Order = 1)]
        ZurInfo,
        /// <summary>
        /// Zustaendigkeit: zustaendig
        /// </summary>
        [Display(Name = "Zuständigkeit: Zuständig", Order = 2)]
        Zustaendig,
        /// <summary>
        /// Delegiert und Unerledigt
        /// </summary>
        [Display(Name = "Delegiert und Unerledigt", Order = 4)]
        DelegiertUndUnerledigt
    }
}
