/*
 * Base class that adds an optional Adresse navigation to AdrAnsprechpartner, AdrKontakte and
 * AdrWunschtermin.
 */
namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdressVerknueft
    {
        public AdrAdressen? Adresse { get; set; }
    }
}
