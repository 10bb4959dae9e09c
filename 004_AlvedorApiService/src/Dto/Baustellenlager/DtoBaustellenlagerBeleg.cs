/*
 * Holds a document header together with its bookings. The constructor gives Buchungen an empty
 * HashSet, so bookings can be added without first checking for null.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Baustellenlager;

public class DtoBaustellenlagerBeleg
{
    public DtoBaustellenlagerBeleg()
    {
        // DtoBaustellenlagerBuchung does not override Equals, so this HashSet compares bookings by
        // reference and keeps two bookings with identical values as separate entries.
        Buchungen = new HashSet<DtoBaustellenlagerBuchung>();
    }

    public string ProjektBeleg { get; set; }
    public string ProjektNummer { get; set; }
    public string BelegNummer { get; set; }
    public string BelegBezeichnung { get; set; }
    public DateTime? BelegDatum { get; set; }
    public string LieferantAdressKuerzel { get; set; }
    public string Bezeichnung1 { get; set; }
    public string Bezeichnung2 { get; set; }
    public string Bezeichnung3 { get; set; }
    public string Bezeichnung4 { get; set; }
    public string Bezeichnung5 { get; set; }
    public string Bezeichnung6 { get; set; }
    public string Herkunft { get; set; }
    public string BezugsNr { get; set; }
    public string Fremdbeleg { get; set; }
    /// <summary>
    /// DatumErfasst is a non-nullable DateTime and reads DateTime.MinValue when never set, unlike
    /// the nullable DatumAenderung.
    /// </summary>
    public DateTime DatumErfasst { get; set; }
    public string UserErfasst { get; set; }
    public DateTime? DatumAenderung { get; set; }
    public string UserAenderung { get; set; }
    public bool? RegieUebergeben { get; set; }
    public ICollection<DtoBaustellenlagerBuchung> Buchungen { get; set; }
}
