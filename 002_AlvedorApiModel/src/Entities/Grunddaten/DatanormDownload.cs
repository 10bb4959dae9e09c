/*
 * Describes one download source together with its files. Each DatanormDownloadFile points back to
 * it through DatanormDownloadId and Download, and may in turn hold its own DatanormDownloadFiles
 * entries.
 */
namespace Alvedor.Api.Model.Entities.Grunddaten;

public partial class DatanormDownload
{
    public DatanormDownload()
    {
        // Starts empty so files can be added to a new object without a null check.
        DownloadFiles = new HashSet<DatanormDownloadFile>();
    }
    public int Id { get; set; }
    public string? Katalog { get; set; }
    public string? Bemerkung { get; set; }
    public double? WebId { get; set; }
    public string? Haendler { get; set; }
    public string? Link { get; set; }
    public short? Typ { get; set; }
    public short? Auth { get; set; }
    public string? Kdnr { get; set; }
    public string? Username { get; set; }
    public string? Passwort { get; set; }

    public ICollection<DatanormDownloadFile> DownloadFiles { get; set; }
}
