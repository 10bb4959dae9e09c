/*
 * Working-time subtype whose WartungsAnlage navigation points to a maintenance plant.
 */
using Alvedor.Api.Model.Entities.Wartung;

namespace Alvedor.Api.Model.Entities.Personal
{
    public class ArbeitszeitWartungsanlage : Arbeitszeit
    {
        public WartAnlagen WartungsAnlage { get; set; }
    }
}
