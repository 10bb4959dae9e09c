/*
 * A group installation that points to its frame installation by key. Its image set starts empty.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using System.Collections.Generic;
    
    public class DtoGruppenanlage : DtoPhysicalAnlageBase
    {
        public DtoGruppenanlage()
        {
            this.Bilder = new HashSet<DtoGruppenanlagenBild>();
        }

        public string KeyRahmenanlage { get; set; }

        public IEnumerable<DtoGruppenanlagenBild> Bilder { get; set; }
    }
}
