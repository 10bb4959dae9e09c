/*
 * Holds one database-family entry read from XML attributes and turns its pipe-separated "pfad"
 * value into a SQL connection string. ConnectionString reads ParsedPfad on every access, so the
 * path is re-split each time.
 */
using System.Xml.Serialization;
using Alvedor.Api.Model.EntityFramework;

namespace Alvedor.Api.Model.BnSettings;

public class DbFamilieSection
{
    [XmlAttribute("name")]
    public DatabaseFamily DatabaseFamily { get; set; }

    [XmlAttribute("pfad")]
	public string Pfad { get; set; }

	#region computed properties

	/// <summary>
	/// Splits Pfad on "|" and takes server, database, user and password from positions 1, 2, 4 and
	/// 5; positions 0 and 3 are ignored. Fewer than five parts yields the default tuple, so all
	/// four values are null. Example: "x|srv|db|y|admin|pw" gives ("srv", "db", "admin", "pw").
	/// </summary>
	public (string server, string database, string userName, string password) ParsedPfad
	{
		get
		{
			var teilePfad = Pfad.Split("|").ToList();

            if (teilePfad.Count < 5)
            {
                return default;
            }

            // localdb bekommt default Benutzerdaten
            if (teilePfad.Count == 5)
			{
				teilePfad[4] = "dbadmin";
				teilePfad.Add("<password>");
			}

			return (teilePfad[1], teilePfad[2], teilePfad[4].Trim(), teilePfad[5].Trim());
		}
	}

	public string ConnectionString
	{
		get
		{
			var (server, database, userName, password) = ParsedPfad;
			// A null or empty user or password selects Integrated Security; the default tuple from
			// a short path therefore produces "server=;database=;" with Windows authentication.
			return string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password)
				? $"server={server};database={database};Integrated Security=True;TrustServerCertificate=True;Encrypt=true;"
				: $"server={server};database={database};user={userName};password={password};TrustServerCertificate=True;Encrypt=true;";
		}
    }

	#endregion
}
