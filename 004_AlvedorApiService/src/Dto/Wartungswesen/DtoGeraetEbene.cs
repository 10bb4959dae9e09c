/*
 * A device level whose Id defaults to -1 and is also exposed as a long through IMinusOneToNull.
 * Setting that long casts it to int unchecked, so values outside int range wrap.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using Alvedor.Api.Service.Serialization;

    public class DtoGeraetEbene : IMinusOneToNull
    {
        public string AnlagenNummer { get; set; }

        public string Bezeichnung { get; set; }

        long IMinusOneToNull.Id
        {
            get => Id;
            set => Id = (int)value;
        }

        public int Id { get; set; } = -1;
    }
}
