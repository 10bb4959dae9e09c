/*
 * Holds the columns shared by the maintenance search results: number, name, one address string per
 * role, fuel, Selekt, department and kind.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoSearchResultWartungBase
{
    public string AnlagenNr { get; set; }

    public string Bezeichnung { get; set; }

    public string AdresseAnlage { get; set; }

    public string AdresseEigentuemer { get; set; }

    public string AdresseMieter { get; set; }

    public string AdresseHausverwaltung { get; set; }

    public string AdresseHausmeister { get; set; }

    public string AdressePaechter { get; set; }

    public string AdresseRechnung { get; set; }

    public string Brennstoffart { get; set; }

    public string Selekt { get; set; }

    /// <summary>
    /// Abteilungsnummer is a non-nullable int, so a missing department reads 0, while Art below is
    /// nullable.
    /// </summary>
    public int Abteilungsnummer { get; set; }

    public Anlagenart? Art { get; set; }
}
