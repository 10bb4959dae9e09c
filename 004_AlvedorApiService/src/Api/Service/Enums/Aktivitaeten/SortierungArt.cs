namespace Alvedor.Api.Service.Enums
{
    public enum SortierungArt
    {
        Aufsteigend,
        Absteigend
    }
}
