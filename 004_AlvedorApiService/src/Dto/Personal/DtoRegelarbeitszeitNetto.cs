/*
 * Pairs one date with its target hours, SollStunden, as a decimal.
 */
using System;

namespace Alvedor.Api.Service.Dto.Personal
{
    public class DtoRegelarbeitszeitNetto
    {
        public DateTime Datum { get; set; }

        public decimal SollStunden { get; set; }
    }
}
