/*
 * Parameter counterpart of DtoUserInformiert, with the same six values each wrapped in
 * DtoValue<T>. It is declared separately rather than derived, so a field added to one class is not
 * mirrored in the other.
 */
using System;
using Alvedor.Api.Model.Values.Aktivitaet;

namespace Alvedor.Api.Service.Dto.Aktivitaeten
{
    public class DtoUserInformiertParam
    {
        public DtoValue<int> UserId { get; set; }
        public DtoValue<string> BenutzerId { get; set; }
        public DtoValue<bool?> OK { get; set; }
        public DtoValue<bool?> TerminAnlegen { get; set; }
        public DtoValue<DateTime?> DatumWiederVorlage { get; set; }
        public DtoValue<UserArt?> Art { get; set; }

    }
}
