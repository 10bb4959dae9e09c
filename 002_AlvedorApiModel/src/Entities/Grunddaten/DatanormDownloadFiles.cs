/*
 * Bottom level of the download chain, linked to its parent DatanormDownloadFile by
 * DatanormDownloadFileId and DownloadFile.
 */
namespace Alvedor.Api.Model.Entities.Grunddaten;
public partial class DatanormDownloadFiles
{
    public int Id { get; set; }
    public int? DatanormDownloadFileId { get; set; }
    public DatanormDownloadFile? DownloadFile { get; set; }
    public string? FileName { get; set; }
    public short? Rangfolge { get; set; }
    public bool Einlesen { get; set; }
}
