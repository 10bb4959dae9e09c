/*
 * A flat row of link data: a ParentId plus a few fields of the linked activity, with ids as plain
 * ints and no navigation objects.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowVerknuepfungAktivitaeten
{
    //ParentId
    public int ParentId { get; set; }

    //AktivitaetenId
    public int AktivitaetenId { get; set; }

    //Betreff
    public string? Betreff { get; set; }

    //ArtId
    public int ArtId { get; set; }


    //DatumErfasst
    public DateTime? DatumErfasst { get; set; }
}
