/*
 * Builds the caller's identity from the current HTTP request and checks it against the mandants
 * the user may access. Order matters here. An unauthenticated request leaves every property at its
 * default. A client named updater gets only ClientId. Every other caller gets the login short
 * name, the mandant from the query, the personnel number and the scopes, and is marked
 * authenticated. Then, unless the short name is ADMIN, an exception is thrown when the mandant is
 * not in the user's permitted list.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvedor.Api.Service.Security
{
    internal class BenutzerContext : IBenutzerContext
    {
        public string Anmeldekuerzel { get; } = string.Empty;
        public bool IsAuthenticated { get; }
        public string Mandant { get; } = string.Empty;
        public int Personalnummer { get; }
        public IEnumerable<string> Scopes { get; }
        public string ClientId { get; }

        public BenutzerContext(IHttpContextAccessor httpContextAccessor, IMandantHelper mandantHelper, IPersonalHelper personalHelper)
        {
            // A missing or unauthenticated identity returns without throwing, so IsAuthenticated
            // stays false and every string property keeps its initial value.
            if(httpContextAccessor.HttpContext?.User.Identity is null
                || !httpContextAccessor.HttpContext.User.Identity.IsAuthenticated)
            {
                return; // Bei nicht authentizierten soll nicht gleich der eigentliche Check vorgenommen werden
            }

            // Takes the first claim whose type matches client_id ignoring case and uppercases its
            // value. With no such claim, ClientId is null.
            ClientId = httpContextAccessor.HttpContext.User.Claims.Where(c => c.Type.Equals("client_id", StringComparison.CurrentCultureIgnoreCase)).Select(c => c.Value.ToUpper()).FirstOrDefault()!;

            // An updater client stops here, so it remains unauthenticated and Scopes stays null.
            if(string.Equals(ClientId, "updater", StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            Anmeldekuerzel = httpContextAccessor.HttpContext.User.GetAnmeldekuerzel();
            // The mandant comes from the query string, not from the token. If it is missing, the
            // empty string must still match a permitted mandant below.
            Mandant = httpContextAccessor.HttpContext.Request.Query.GetFirmenKuerzel() ?? string.Empty;
            // The constructor cannot await, so it waits synchronously on the lookup.
            Personalnummer = personalHelper.GetPersonalnummerAsync(Anmeldekuerzel).Result;

            Scopes = httpContextAccessor.HttpContext.User.Claims.Where(c => c.Type.Equals("scope", StringComparison.CurrentCultureIgnoreCase)).Select(c => c.Value).ToList();

            IsAuthenticated = true;

            // ADMIN is already marked authenticated and skips the mandant check, so any mandant is
            // accepted.
            if(Anmeldekuerzel.Equals("ADMIN", StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            var mandanten = mandantHelper.GetFuerBenutzerZulaessigeMandantenAsync(Anmeldekuerzel).GetAwaiter().GetResult();

            // A null list skips the check. Otherwise Kuerzel must equal Mandant ignoring case:
            // permitted "ab" with query "AB" passes, and no match throws.
            if(mandanten is not null && mandanten.FirstOrDefault(f => string.Equals(f.Kuerzel, Mandant, StringComparison.InvariantCultureIgnoreCase)) is null)
            {
                throw new AlvedorUnauthorizedAccessException($"Benutzer {Anmeldekuerzel} ist fuer den Mandant {Mandant} nicht zugelassen.");
            }
        }
    }
}
