/*
 * Three states, and Ohne, at 0, is what default(Hotlinepflegestatus) yields.
 */
namespace Alvedor.Api.Service.Enums
{
    public enum Hotlinepflegestatus
    {
        Ohne,
        OhneHotline,
        MitHotline
    }
}
