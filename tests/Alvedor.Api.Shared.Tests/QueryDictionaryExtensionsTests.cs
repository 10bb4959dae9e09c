/*
 * Parses a query string into a QueryCollection and checks that GetFirmenKuerzel returns the first
 * mandant value in lower case. The key is matched without regard to case, and the result is null
 * when the key is missing or the query is empty.
 */
using Alvedor.Api.Shared;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Xunit;

namespace Alvedor.Api.Shared.Tests;

public class QueryDictionaryExtensionsTests
{
    [Theory]
    [InlineData("?mandant=Firma1", "firma1")]
    [InlineData("?MANDANT=ABC", "abc")]
    [InlineData("?mandant=ABC&mandant=XYZ", "abc")]
    [InlineData("?benutzer=abc", null)]
    [InlineData("", null)]
    public void GetFirmenKuerzel_liefert_den_ersten_Mandanten_klein(string query, string erwartet)
    {
        var queryCollection = new QueryCollection(QueryHelpers.ParseQuery(query));

        Assert.Equal(erwartet, queryCollection.GetFirmenKuerzel());
    }
}
