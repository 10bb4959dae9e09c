/*
 * Zero is NichtZugewiesen, so a default value is unassigned rather than Selekt1.
 */
namespace Alvedor.Api.Model.Values.Adresse;

public enum SelektIndex
{
    NichtZugewiesen = 0,
    Selekt1 = 1,
    Selekt2 = 2
}
