/*
 * Builds a JPEG preview of the first page or image of an archived file revision, for PDF,
 * JPG/JPEG/BMP, DOC/DOCX and XLS/XLSX files. LoadDateiThumbnailAsync checks access, loads the
 * revision and its bytes, and has the unzip helper turn them into a stream and temporary paths. It
 * writes that stream to a file, reopens it, and hands it to one renderer chosen by extension. Each
 * renderer returns a scaled JPEG in a MemoryStream, or null on any exception, and null or missing
 * data yields the archive service's dummy image. Normal-size results are also written back to the
 * ArchivDateiBlob table, and the temporary folder is deleted on every exit from the try block.
 */
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Shared.Exceptions;
using Spire.Doc;

namespace Alvedor.Api.Service.Services.Archiv
{
	internal class ThumbnailService : IThumbnailService
	{
		private readonly ILogger<ThumbnailService> _logger;
		private readonly IArchivService _archivService;
		private readonly IRevisionService _revisionService;
		private readonly IArchivUnzipHelper _archivUnzipHelper;
		private readonly IDbConnectionStringHelper _connectionStringHelper;

		/// <summary>
		/// The high-quality size is exactly twice the normal size in both dimensions (848 = 2 ×
		/// 424, 1200 = 2 × 600), so both targets share one aspect ratio.
		/// </summary>
		private const int ThumbnailWidth = 424;
		private const int ThumbnailHeight = 600;
		private const int ThumbnailWidthHighQuality = 848;
		private const int ThumbnailHeightHighQuality = 1200;
		/// <summary>
		/// Property ID of the image orientation tag, read by FixedSize from the image's property
		/// items.
		/// </summary>
		private const int OrientationKey = 0x0112;

		public ThumbnailService(ILogger<ThumbnailService> logger, IRevisionService revisionService, IDbConnectionStringHelper connectionStringHelper, IArchivService archivService, IArchivUnzipHelper archivUnzipHelper)
		{
			_connectionStringHelper = connectionStringHelper;
			_archivService = archivService;
			_archivUnzipHelper = archivUnzipHelper;
			_logger = logger;
			_revisionService = revisionService;
		}

		/// <summary>
		/// Union of the four per-type lists, eight upper-case extensions in all; each getter builds
		/// a new array on every access, so callers must compare case-insensitively.
		/// </summary>
		public IEnumerable<string> ThumbnailSupportedFileExtensions => ThumbnailSupportedFileExtensionsPdf.Concat(ThumbnailSupportedFileExtensionsImage)
																												  .Concat(ThumbnailSupportedFileExtensionsWord)
		                                                                                                          .Concat(ThumbnailSupportedFileExtensionsExcel);

		private IEnumerable<string> ThumbnailSupportedFileExtensionsImage => new[]
		                                                                      {
			                                                                      "JPG",
			                                                                      "JPEG",
			                                                                      "BMP"
		                                                                      };

		private IEnumerable<string> ThumbnailSupportedFileExtensionsWord => new[]
		                                                                    {
			                                                                    "DOC",
			                                                                    "DOCX"
		                                                                    };

		private IEnumerable<string> ThumbnailSupportedFileExtensionsExcel => new[]
		                                                                    {
			                                                                    "XLS",
			                                                                    "XLSX"
		                                                                    };

		 
		private IEnumerable<string> ThumbnailSupportedFileExtensionsPdf => new[]
		                                                                   {
			                                                                   "PDF"
		                                                                   };

		/// <summary>
		/// Returns the preview JPEG for a revision; highQuality selects the larger target size and
		/// skips both the stored-bytes shortcut and the database write-back. An unknown revision, a
		/// failed CheckArchiv, missing bytes or a failed renderer give the dummy image, while an
		/// unsupported extension throws AlvedorDataException.
		/// </summary>
		public async Task<DtoImage> LoadDateiThumbnailAsync(int revisionId, bool highQuality)
		{
			_logger.LogTrace("{Method} ({revisionId}, {highQuality})", nameof(LoadDateiThumbnailAsync), revisionId, highQuality);

			// Awaited before the revision is loaded, so the existence and access check comes ahead
			// of any file data being read.
			await _archivService.EnsureArchiveFileExistsAndEnsureAccessAsync(revisionId);

			var afr = await _revisionService.GetArchivFilesRevisionAsync(revisionId);

			if (afr?.Archiv is null)
			{
				var msg = $"Die angeforderte Datei wurde nicht mit der RevisionsId ({revisionId}) gefunden";
				_logger.LogError(msg);

				return _archivService.GetDummyImage();
			}

			// Ordinal and case-insensitive, so "pdf" and "Pdf" pass; an extension outside the
			// eight listed throws instead of returning the dummy.
			if (!this.ThumbnailSupportedFileExtensions.Contains(afr.Dateiendung, StringComparer.OrdinalIgnoreCase))
				throw new AlvedorDataException($"Der Dateityp {afr.Dateiendung} wird für Vorschaudateien nicht unterstützt!");

			if (!_revisionService.CheckArchiv(afr)) return _archivService.GetDummyImage();

			// The second argument is true only for normal quality. There, a non-empty result is
			// returned directly as JPEG, while null or empty leads to a second fetch with false,
			// whose bytes then go through full rendering.
			var byteArray = await _revisionService.GetByteArrayForArchivFilesRevisionAsync(afr, !highQuality);

			if (!highQuality)
			{
				if (byteArray is { Length: > 0 })
					return _archivService.GetJpgImageFromMemoryStream(new MemoryStream(byteArray));

				byteArray = await _revisionService.GetByteArrayForArchivFilesRevisionAsync(afr, false);
			}

			if (byteArray == null) return _archivService.GetDummyImage();

			// Declared outside try so the finally block can pass it to DeleteUnzipFolder; it stays
			// null if the helper call throws.
			DtoTargetPaths dtoTargetPaths = null;

			try
			{
				(Stream tempStream, dtoTargetPaths) = await _archivUnzipHelper.CreateUnzipFolderThenGetStreamAndTargetPathsForAchivFilesRevisionAsync(afr, byteArray);

				// Takes over disposal of the helper's stream, so it is disposed on every exit,
				// including the null check below.
				await using var fileStream = tempStream;

				if (tempStream == null) return _archivService.GetDummyImage();

				// The inner block disposes the write stream before the same file is reopened for
				// reading.
				await using (var outputStream = new FileStream(dtoTargetPaths.File, FileMode.Create, FileAccess.Write))
				{
					await fileStream.CopyToAsync(outputStream);
				}

				await using var outputFileStream = File.OpenRead(dtoTargetPaths.File);

				MemoryStream memoryStream = null;

				// The four checks are independent ifs, but the lists do not overlap, so at most
				// one renderer runs. ContainsEndung compares with the current culture, unlike the
				// ordinal check above.
				if (ContainsEndung(ThumbnailSupportedFileExtensionsPdf, afr))
					memoryStream = GetMemoryStreamPdf(outputFileStream, dtoTargetPaths.ZipFile, highQuality);

				if (ContainsEndung(ThumbnailSupportedFileExtensionsImage, afr))
					memoryStream = GetMemoryStreamImage(outputFileStream, highQuality);

				if (ContainsEndung(ThumbnailSupportedFileExtensionsWord, afr))
					memoryStream = GetMemoryStreamWord(outputFileStream, highQuality);

				if (ContainsEndung(ThumbnailSupportedFileExtensionsExcel, afr))
					memoryStream = GetMemoryStreamExcel(outputFileStream, highQuality);

				if (memoryStream == null) return _archivService.GetDummyImage();

				// Only normal-size previews are stored: the Thumbnail column of this revision's
				// ArchivDateiBlob row is updated in the database whose connection string is built
				// from the archive's path.
				if (!highQuality)
				{
					//Thumbnail einlesen in archiv

					var connectionString = _connectionStringHelper.BuildStandardSqlConnectionString(afr.Archiv.Pfad);
					var query = "Update ArchivDateiBlob SET Thumbnail = @param1 where fkArchivFilesRevision = @param2";

					await using var connection = new System.Data.SqlClient.SqlConnection(connectionString);
					
					connection.Open();

					await using var command = new System.Data.SqlClient.SqlCommand(query, connection);

					// ToArray copies the whole buffer regardless of Position, so the stream need
					// not be rewound for this.
					command.Parameters.Add("@param1", SqlDbType.VarBinary).SqlValue = memoryStream.ToArray();
					command.Parameters.AddWithValue("@param2", afr.Id);
					command.CommandType = CommandType.Text;
					command.ExecuteNonQuery();

					connection.Close();
				}

				// Saving left the position at the end; it must be rewound so
				// GetJpgImageFromMemoryStream reads from the start.
				memoryStream.Position = 0;

				return _archivService.GetJpgImageFromMemoryStream(memoryStream);
			}
			finally
			{
				// Also runs after the early dummy returns inside try, so the temporary files are
				// removed whichever path is taken.
				_archivUnzipHelper.DeleteUnzipFolder(dtoTargetPaths);
			}
		}

		/// <summary>
		/// True when any entry matches the revision's extension, ignoring case under the current
		/// culture.
		/// </summary>
		private static bool ContainsEndung(IEnumerable<string> endungen, ArchivFilesRevision archivFilesRevision)
		{
			return endungen.Any(e => e.Equals(archivFilesRevision.Dateiendung, StringComparison.CurrentCultureIgnoreCase));
		}

		private MemoryStream GetMemoryStreamPdf(FileStream outputStream, string targetFilename, bool highQuality)
		{
			var memoryStream = new MemoryStream();

			try
			{
				var pdfDocument = PdfReader.Open(outputStream, PdfDocumentOpenMode.Import);
				var pages = pdfDocument.Pages.Count;
				// For a 12-page PDF the loop runs 11 times (i = 12 down to 2), each pass removing
				// the last page and leaving only page one. The trimmed document is saved to
				// targetFilename, which the caller fills with the ZipFile path, and reopened so
				// Spire loads the one-page file. Documents under ten pages are loaded unchanged.
				if (pages >= 10)
				{
					for (var i = pages; i > 1; i--) pdfDocument.Pages.RemoveAt(pdfDocument.PageCount - 1);
					outputStream.Close();
					pdfDocument.Save(targetFilename);
					pdfDocument.Close();

					outputStream = File.OpenRead(targetFilename);
				}
					
				pdfDocument.Close();

				using var document = new Spire.Pdf.PdfDocument();
				document.CompressionLevel = Spire.Pdf.PdfCompressionLevel.None;
				document.LoadFromStream(outputStream);
				// Page index 0 is rendered as a bitmap, scaled to the size chosen by highQuality,
				// and encoded as JPEG into memoryStream.
				var image = Image.FromStream(document.SaveAsImage(0, Spire.Pdf.Graphics.PdfImageType.Bitmap));

				(image as Image)?.ReduceImage(highQuality
					                              ? new Size(ThumbnailWidthHighQuality, ThumbnailHeightHighQuality)
					                              : new Size(ThumbnailWidth, ThumbnailHeight)).Save(memoryStream, ImageFormat.Jpeg);

				return memoryStream;
			}
			catch (Exception ex)
			{
				_logger.LogError(ex.Message);
				return null;
			}
			finally
			{
				outputStream.Close();
			}
		}
		
		/// <summary>
		/// Loads the document with format auto-detection, renders page index 0 to JPEG, scales it
		/// and re-encodes it as JPEG. Exceptions give null, and the input stream is closed in every
		/// case.
		/// </summary>
		private MemoryStream GetMemoryStreamWord(Stream outputStream, bool highQuality)
		{
			var memoryStream = new MemoryStream();

			try
			{
				Document document = new Document();
				document.LoadFromStream(outputStream, FileFormat.Auto);

				var image = document.SaveToImages(0, ImageFormat.Jpeg);
								
				Image.FromStream(image).ReduceImage(highQuality
					                                    ? new Size(ThumbnailWidthHighQuality, ThumbnailHeightHighQuality)
					                                    : new Size(ThumbnailWidth, ThumbnailHeight)).Save(memoryStream, ImageFormat.Jpeg);

				return memoryStream;
			}
			catch (Exception ex)
			{
				_logger.LogError(ex.Message);
				return null;
			}
			finally
			{
				outputStream.Close();
			}
		}

		/// <summary>
		/// Renders index 0 of the workbook. The high-quality branch passes 300, 300 to SaveAsImage
		/// and the other passes 150, 150, in step with the doubled target size. The input stream is
		/// closed once loaded and again in finally.
		/// </summary>
		private MemoryStream GetMemoryStreamExcel(Stream outputStream, bool highQuality)
		{
			var memoryStream = new MemoryStream();

			try
			{
				var workbook = new Spire.Xls.Workbook();
				workbook.LoadFromStream(outputStream);

				outputStream.Close();

				var image = highQuality
					            ? Image.FromStream(workbook.SaveAsImage(0, 300, 300)).ReduceImage(new Size(ThumbnailWidthHighQuality, ThumbnailHeightHighQuality))
					            : Image.FromStream(workbook.SaveAsImage(0, 150, 150)).ReduceImage(new Size(ThumbnailWidth, ThumbnailHeight));

				image.Save(memoryStream, ImageFormat.Jpeg);

				return memoryStream;
			}
			catch (Exception ex)
			{
				_logger.LogError(ex.Message);
				return null;
			}
			finally
			{
				outputStream.Close();
			}
		}

		/// <summary>
		/// Unlike the other renderers, this one has no finally block; the caller's using
		/// declaration disposes the stream.
		/// </summary>
		private MemoryStream GetMemoryStreamImage(Stream fileStream, bool highQuality)
		{
			var memoryStream = new MemoryStream();

			try
			{
				var image = Image.FromStream(fileStream);

				// Orientation is corrected before scaling, so a rotated photo is reduced to the
				// thumbnail box in its upright form.
				FixedSize(image);

				image.ReduceImage(highQuality
					                  ? new Size(ThumbnailWidthHighQuality, ThumbnailHeightHighQuality)
					                  : new Size(ThumbnailWidth, ThumbnailHeight)).Save(memoryStream, ImageFormat.Jpeg);

				return memoryStream;
			}
			catch (Exception ex)
			{
				_logger.LogError(ex.Message);
				return null;
			}
		}

		/// <summary>
		/// Applies the orientation tag in place. Images without the tag, with a null value, or with
		/// value 0, 1 or anything above 8 are left unchanged.
		/// </summary>
		private static void FixedSize(Image image)
		{
			if (!image.PropertyIdList.Contains(OrientationKey)) return;
			var item = image.GetPropertyItem(OrientationKey);
			if (item?.Value == null) return;
			// Only the first byte of the tag value is read. For example, value 6 (RotateLeft) maps
			// to Rotate90FlipNone, a 90° clockwise turn in GDI+.
			switch ((PictureOrientation) item.Value[0])
			{
				case PictureOrientation.UpsideDown:
					image.RotateFlip(RotateFlipType.Rotate180FlipNone);
					break;
				case PictureOrientation.RotateLeft:
					image.RotateFlip(RotateFlipType.Rotate90FlipNone);
					break;
				case PictureOrientation.RotateRight:
					image.RotateFlip(RotateFlipType.Rotate270FlipNone);
					break;
				case PictureOrientation.NotSpecified:
					break;
				case PictureOrientation.NormalOrientation:
					break;
				case PictureOrientation.MirrorHorizontal:
					image.RotateFlip(RotateFlipType.RotateNoneFlipX);
					break;
				case PictureOrientation.MirrorVertical:
					image.RotateFlip(RotateFlipType.RotateNoneFlipY);
					break;
				case PictureOrientation.MirrorHorizontalAndRotateRight:
					image.RotateFlip(RotateFlipType.Rotate90FlipX);
					break;
				case PictureOrientation.MirorHorizontalAndRotateLeft:
					image.RotateFlip(RotateFlipType.Rotate270FlipX);
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// Numeric values of the orientation tag as tested in FixedSize; names stand as written.
		/// </summary>
		private enum PictureOrientation
		{
			NotSpecified = 0,
			NormalOrientation = 1,
			MirrorHorizontal = 2,
			UpsideDown = 3,
			MirrorVertical = 4,
			MirrorHorizontalAndRotateRight = 5,
			RotateLeft = 6,
			MirorHorizontalAndRotateLeft = 7,
			RotateRight = 8
		}
	}
}
