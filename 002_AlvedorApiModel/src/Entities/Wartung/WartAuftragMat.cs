/*
 * Plain data holder for one row keyed by PosKey, with nullable decimal fields Menge, MengeNetto,
 * NettoMat and NettoRohst and a short KoArt code whose values are listed on it.
 */
using System;

namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartAuftragMat
{
    public string PosKey { get; set; } = null!;

    public string? ArtNr { get; set; }

    public string? PosArt { get; set; }

    public decimal? Menge { get; set; }

    public decimal? MengeNetto { get; set; }

    public decimal? NettoMat { get; set; }

    public decimal? NettoRohst { get; set; }

    public string? SatzSZ { get; set; }

    /// <summary>
    /// 0=Aufmaß; 1=Nettoauftrag; 2=Leistung/ZusatzPos; 3=BestWerte; 4=Bedarfsliste; 5=Rohstunden; 6=freier Titel; 7=Titelpos; 8=UnterTitelpos; 9=Ausschreibungstext Verjüngung
    /// </summary>
    public short? KoArt { get; set; }

    public DateTime? CheckDate { get; set; }

    public string? ProjNr { get; set; }

    /// <summary>
    /// Id is non-nullable, so a new instance holds 0 here while the nullable fields start as null.
    /// </summary>
    public long Id { get; set; }

    public WartAuftragMat()
    {
    }

}
