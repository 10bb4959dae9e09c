/*
 * Text snippet with its content, owner, process kind, folder id, creation and edit stamps, and
 * flags for own snippet and RTF content.
 */
using Alvedor.Api.Model.Values;
using System;

namespace Alvedor.Api.Service.Dto.Textbaustein
{
    public class DtoTextbaustein
    {
        public string Id { get; set; }
        public string Beschreibung { get; set; }
        public string Text { get; set; }
        public short? Kennung { get; set; }
        public string BenutzerId { get; set; }
        public TextbausteinVorgangsArt? Vorgangsart { get; set; }
        public int VerzeichnisId { get; set; }

        public string CreateUser { get; set; }
        public DateTime? CreateDate { get; set; }
        public string EditUser { get; set; }
        public DateTime? EditDate { get; set; }

        /// <summary>
        /// Both flags are plain settable values; nothing here derives them from BenutzerId or Text.
        /// </summary>
        public bool IsEigenerTextbaustein { get; set; }
        public bool IsRtfText { get; set; }
    }
}
