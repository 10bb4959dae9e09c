/*
 * Cash-receipt search hit. The constructor fixes LookupType to Kassenbeleg, and the hit adds only
 * its receipt date.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;
using System;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisKassenbeleg : DtoVorgangSucheErgebnisBase
    {
        public DtoVorgangSucheErgebnisKassenbeleg() : base(LookupType.Kassenbeleg)
        {
        }

        public DateTime Belegdatum { get; set; }
    }
}
