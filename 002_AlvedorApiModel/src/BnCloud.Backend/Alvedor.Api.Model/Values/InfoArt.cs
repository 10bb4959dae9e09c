namespace Alvedor.Api.Model.Values;

public enum InfoArt
{
    Benutzer = 0, 
    System = 1,
}
