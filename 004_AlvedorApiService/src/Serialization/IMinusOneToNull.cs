/*
 * Marks serialization types that expose a settable long Id.
 */
namespace Alvedor.Api.Service.Serialization
{
    internal interface IMinusOneToNull
    {
        long Id { get; set; }
    }
}
