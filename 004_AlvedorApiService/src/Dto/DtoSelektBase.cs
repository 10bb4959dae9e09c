/*
 * Pairs a Selekt text with its id; the id defaults to -1 when nothing has been assigned.
 */
using Alvedor.Api.Service.Serialization;

namespace Alvedor.Api.Service.Dto
{
    public class DtoSelektBase : IMinusOneToNull
    {
        public string Selekt { get; set; }

        public int SelektId { get; set; } = -1;

        /// <summary>
        /// Exposes SelektId through IMinusOneToNull as a long; the setter narrows the value with an
        /// int cast.
        /// </summary>
        long IMinusOneToNull.Id
        {
            get { return SelektId; }
            set { SelektId = (int)value; }
        }
    }
}
