/*
 * Extends DtoUser with a numeric UserId and nullable OK, appointment and follow-up fields.
 */
using System;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Aktivitaet;

namespace Alvedor.Api.Service.Dto.Aktivitaeten
{
    public class DtoUserInformiert : DtoUser
    {
        public int UserId { get; set; }
        public bool? OK { get; set; }
        public bool? TerminAnlegen { get; set; }
        public DateTime? DatumWiederVorlage { get; set; }
    }    
}
