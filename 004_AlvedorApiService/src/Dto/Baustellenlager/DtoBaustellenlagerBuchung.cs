/*
 * Holds one booking line with its quantity, per-unit prices and totals. The values are stored side
 * by side and nothing here calculates one from another, so any relation between them must be kept
 * by whoever fills the object.
 */
using System;

namespace Alvedor.Api.Service.Dto.Baustellenlager;

public class DtoBaustellenlagerBuchung
{
    public long Id { get; set; }
    public string Beleg { get; set; }
    public string ProjNr { get; set; }
    public string PosKey { get; set; }
    public string Titel { get; set; }
    public string PosNr { get; set; }
    public string UPosNr { get; set; }
    public string Katalog { get; set; }
    public string ArtNr { get; set; }
    public string Kurztext1 { get; set; }
    public string Kurztext2 { get; set; }
    public string BemerkungIntern { get; set; }
    public short? KostenArt { get; set; }
    public string MengenEinheit { get; set; }
    /// <summary>
    /// Menge, PreisPer and the price fields are non-nullable and read 0 when unset, while KostenArt
    /// is a nullable short.
    /// </summary>
    public decimal Menge { get; set; }
    public int PreisPer { get; set; }
    public decimal NettopreisPerEh { get; set; }
    public decimal RohstoffPerEh { get; set; }
    public decimal NettoMaterial { get; set; }
    public decimal NettoRohstoff { get; set; }
    public decimal NettoPreis { get; set; }
    public decimal BruttoPreis { get; set; }
    public string LagerNummer { get; set; }
    public string Herkunft { get; set; }
    public string HerkunftPosKey { get; set; }
    /// <summary>
    /// Both audit dates are nullable here, whereas the document header's DatumErfasst is not.
    /// </summary>
    public DateTime? DatumErfasst { get; set; }
    public string UserErfasst { get; set; }
    public DateTime? DatumAenderung { get; set; }
    public string UserAenderung { get; set; }
}
