/*
 * Adds a PathString check for whether a request path starts with one of two fixed prefixes.
 */
using Microsoft.AspNetCore.Http;
using System;

namespace Alvedor.Identity.Storage.Extensions
{
	public static class PathStringExtensions
	{
		private static readonly string[] Paths = new[]
		{
			"/connect",
			"/.well-known/openid-configuration"
		};
		/// <summary>
		/// Prefix match, so "/connect/token" also counts.
		/// </summary>
		public static Boolean IsIdentityServerUrl(this PathString path) => Array.Exists(Paths, (p) => path.Value.StartsWith(p));
	}
}
