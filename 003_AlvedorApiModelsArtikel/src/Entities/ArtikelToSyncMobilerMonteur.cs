/*
 * Entity with key Schluessel and a Bereich, stored in table ArtikelToSyncMobilerMonteur.
 */
namespace Alvedor.Api.Models.Artikel.Entities;

public class ArtikelToSyncMobilerMonteur
{
    public string? Schluessel { get; set; }

    public string? Bereich { get; set; }
}
