/*
 * Describes a holiday by date, with start and end times as full DateTime values, a whole-day flag
 * and its Art.
 */
using System;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Dto.Personal
{
    public class DtoFeiertag
    {
        public DateTime Datum { get; set; }

        public DateTime UhrzeitVon { get; set; }

        public DateTime UhrzeitBis { get; set; }

        public bool Ganztag { get; set; }

        public FeiertagArt Art { get; set; }
    }
}
