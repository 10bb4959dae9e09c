/*
 * A node of the article directory tree with a Parent reference and a Children collection.
 * VerzeichnisDetails and Children start as empty HashSets through property initialisers, so
 * neither is null on a new instance unless it is reassigned.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Artikelverzeichnis
{
    public partial class ArtVerzeichnisStruktur
    {
        public int IdVz { get; set; }
        public int? ParentId { get; set; }
        public string Bezeichnung { get; set; }
        public string KatalogBezug { get; set; }

        public ArtVerzeichnisStruktur Parent { get; set; }

        public ICollection<ArtVerzeichnisDetails> VerzeichnisDetails { get; set; }
            = new HashSet<ArtVerzeichnisDetails>();

        public ICollection<ArtVerzeichnisStruktur> Children { get; set; }
            = new HashSet<ArtVerzeichnisStruktur>();
    }
}
