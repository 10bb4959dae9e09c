/*
 * Short installation summary of number, type and description, plus all eight address keys
 * inherited from its bases.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using Alvedor.Api.Model.Values.Wartungswesen;

    public class DtoAnlagenWartungInfo : DtoAnlagenAdresskuerzel
    {
        public string AnlagenNr { get; set; }

        public Anlagenart AnlagenArt { get; set; }

        public string Bezeichnung { get; set; }
    }
}
