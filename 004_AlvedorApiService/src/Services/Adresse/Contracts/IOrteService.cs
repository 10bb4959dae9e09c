/*
 * Contract that tries to add an Ort of a given OrtTyp, with an optional forceSave flag, and
 * returns an int.
 */
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Services.Adresse.Contracts
{
    internal interface IOrtService
    {
        Task<int> TryAddOrtAsync(DtoOrt dtoOrt, OrtTyp typ, bool forceSave = false);
    }
}
