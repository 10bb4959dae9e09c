/*
 * Bundles three collections of setup data: the users, the corresponding appointment participants,
 * and the active staff, with the staff given as option items keyed by int.
 */
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto.Benutzer;
using Alvedor.Api.Service.Dto.Termin;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto
{
    public class DtoRexxSetup
    {
        public IEnumerable<DtoBenutzer> Benutzer { get; set; }

        public IEnumerable<DtoTerminKorrespondierenderTeilnehmer> KorrespondierendeTeilnehmer { get; set; }

        public IEnumerable<IOptionItem<int>> AktivesPersonal { get; set; }
    }
}
