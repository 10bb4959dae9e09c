/*
 * Holds an Id with an optional text Art and nothing else.
 */
namespace Alvedor.Api.Model.Entities.Wartungswesen;

public class WartungLogbuchArten
{
    public int Id { get; set; }
    public string? Art { get; set; }
}
