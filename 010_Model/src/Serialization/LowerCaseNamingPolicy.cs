/*
 * Lowercases JSON property names with the current culture and passes null or empty names through
 * unchanged.
 */
using System.Text.Json;

namespace Alvedor.ElasticSearch.Library.Serialization
{
	public class LowerCaseNamingPolicy : JsonNamingPolicy
	{
		public override string ConvertName(string name)
		{
			return string.IsNullOrEmpty(name) ? name : name.ToLower();
		}
	}
}
