/*
 * Regie status option built from key, main status value and text; sub-statuses nest recursively in
 * Unterstatus, which starts as an empty list, not null.
 */
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Dto.Regie
{
    public class DtoRegieStatus : DtoOptionItem<string, RegieHauptStatus>  
    {
        public IList<DtoRegieStatus> Unterstatus { get; set; } = new List<DtoRegieStatus>();
       
        public DtoRegieStatus(string key, RegieHauptStatus value, string text) : base(key, value, text)
        {
        }

       
    }
}
