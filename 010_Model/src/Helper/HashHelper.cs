/*
 * Builds an uppercase hexadecimal SHA-256 fingerprint for an archive reference condition. It joins
 * the condition's number, kind and maintenance kind into one string, then hashes that string's
 * UTF-16 little-endian bytes.
 */
using System.Security.Cryptography;
using System.Text;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;

namespace Alvedor.ElasticSearch.Library.Helper;

internal static class HashHelper
{
    internal static string CreateBezugHash(DtoArchivConditionBezug bezug)
    {
        var i = $"{bezug.BezugNummer}{bezug.BezugArt}{bezug.BezugArtWartung}";

        return CreateSha256Hash(i);
    }

    private static string CreateSha256Hash(string input)
    {
        using var hash = SHA256.Create();
        var bytes = hash.ComputeHash(Encoding.Unicode.GetBytes(input));

        var builder = new StringBuilder();
        foreach (var b in bytes)
        {
            builder.Append(b.ToString("x2"));
        }

        // The 32 hash bytes become 64 hex characters, each pair lowercase from "x2" before this
        // final uppercasing.
        return builder.ToString().ToUpper();
    }
}
