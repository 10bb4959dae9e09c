/*
 * These helpers extend the shared test host with a SQLite function named like, which replaces the
 * built-in LIKE on that connection. With it, SQL Server patterns with character classes match when
 * the code under test runs queries against SQLite. AddGrunddatenAsync seeds general master data
 * rows through the host's SeedAsync, and tests use it to provide start numbers and similar
 * settings.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Tests.Shared;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.Auftrag.Tests;

/// <summary>
/// Der gemeinsame Testcontainer (tests/Shared/AlvedorTestHost.cs). SQLite bekommt ein LIKE mit den Zeichenklassen von SQL Server ("[0-9]"),
/// die der Nummernkreis in seinen Mustern benutzt.
/// </summary>
public sealed class AuftragTestHost : AlvedorTestHost
{
    /// <summary>
    /// All arguments pass straight to the base host. The function is registered on the shared
    /// connection after the base constructor has run, so it applies to every query of this host.
    /// </summary>
    public AuftragTestHost(bool wartungV2 = true, string iniZusatz = "", Action<IServiceCollection> replace = null, ServiceProviderOptions options = null)
        : base(wartungV2, iniZusatz, replace: replace, options: options)
        => Connection.CreateFunction("like", (string muster, string wert) => SqlServerLike(muster, wert), isDeterministic: true);

    /// <summary>Allgemeine Grunddaten (Typ 0), wie der Firmenstamm sie schreibt.</summary>
    public Task AddGrunddatenAsync(params (string Nummer, string Inhalt)[] grunddaten) => SeedAsync(ctx =>
        ctx.GrdFelde.AddRange(grunddaten.Select(g => new GrdFelde { GrdNummer = g.Nummer, GrdInhalt = g.Inhalt, Typ = 0 })));

    /// <summary>LIKE wie SQL Server: % und _ und Zeichenklassen [a-z], [^0-9]; ohne Beachtung der Groß-/Kleinschreibung.</summary>
    private static bool SqlServerLike(string muster, string wert)
    {
        // A NULL operand never matches, so such rows drop out of a WHERE clause.
        if (muster is null || wert is null) return false;
        var regex = new StringBuilder("^");
        // The pattern is translated character by character into an anchored regular expression.
        // For example, WA[0-9][0-9]% becomes ^WA[0-9][0-9].*$.
        for (var i = 0; i < muster.Length; i++)
        {
            var c = muster[i];
            switch (c)
            {
                case '%': regex.Append(".*"); break;
                case '_': regex.Append('.'); break;
                case '[':
                    var ende = muster.IndexOf(']', i + 1);
                    // A [ without a closing ] is matched literally.
                    if (ende < 0) { regex.Append(@"\["); break; }
                    var klasse = muster.Substring(i + 1, ende - i - 1);
                    // A class starting with ^ keeps the ^ unescaped so that it negates the class;
                    // for example, [^0-9] becomes [^0-9]. The remaining characters are escaped.
                    regex.Append('[').Append(klasse.StartsWith('^') ? "^" + Regex.Escape(klasse[1..]).Replace(@"\-", "-") : Regex.Escape(klasse).Replace(@"\-", "-")).Append(']');
                    // Jumping to the ] makes the loop's i++ continue with the character after the
                    // class.
                    i = ende;
                    break;
                default: regex.Append(Regex.Escape(c.ToString())); break;
            }
        }

        // Singleline lets . and .* also match line breaks, as % and _ do in SQL Server.
        return Regex.IsMatch(wert, regex.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }
}
