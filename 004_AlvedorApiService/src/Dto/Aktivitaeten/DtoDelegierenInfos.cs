/*
 * Holds a delegation request: the new owner, an optional due date and the kind of active feedback.
 */
using System;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Dto.Aktivitaeten
{
    public class DtoDelegierenInfos
    {
        public string NeuerEigentuemer { get; set; }

        public DateTime? ZuErledigenBis { get; set; }

        public AktiveRueckmeldungArt AktiveRueckmeldungArt { get; set; }
    }
}
