/*
 * Middle level of a three-level chain: a DatanormDownload owns these file entries, and each entry
 * owns its DatanormDownloadFiles rows.
 */
namespace Alvedor.Api.Model.Entities.Grunddaten;
public partial class DatanormDownloadFile
{
    public DatanormDownloadFile()
    {
        DownloadFiles = new HashSet<DatanormDownloadFiles>();
    }

    public int Id { get; set; }
    
    /// <summary>
    /// Int32? is the same type as int? and matches the int Id of DatanormDownload.
    /// </summary>
    public Int32? DatanormDownloadId { get; set; }
    public DatanormDownload? Download { get; set; }
    public string? DownloadFile { get; set; }
    public double? WebId { get; set; }
    /// <summary>
    /// DownLoad, a bool, and Download, the navigation, differ only in letter case, so pick the
    /// right one.
    /// </summary>
    public bool DownLoad { get; set; }
    public short? Rangfolge { get; set; }
    public string? UserLastDownLoad { get; set; }
    public DateTime? DateLastDownload { get; set; }
    public DateTime? FileDateLastDownload { get; set; }

    public ICollection<DatanormDownloadFiles> DownloadFiles { get; set; }
}
