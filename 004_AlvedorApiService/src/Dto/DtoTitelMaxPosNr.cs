/*
 * Pairs a title with a maximum position number that is stored as a string.
 */
namespace Alvedor.Api.Service.Dto
{
    internal class DtoTitelMaxPosNr
    {
        public string Titel { get; set; }

        public string MaxPosNr { get; set; }

        /// <summary>
        /// A null title and an empty title both count as absent.
        /// </summary>
        public bool IsTitelVorhanden()
        {
            return !string.IsNullOrEmpty(Titel);
        }
    }
}
