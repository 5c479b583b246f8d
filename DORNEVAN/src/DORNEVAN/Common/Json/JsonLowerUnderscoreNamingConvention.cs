/*
 * A naming policy that turns PascalCase or camelCase property names into lower case words joined
 * by underscores.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Linq;
namespace DORNEVAN.Common.Json;

public sealed class JsonLowerUnderscoreNamingConvention : JsonNamingPolicy
{
    public static JsonNamingPolicy Default { get; } = new JsonLowerUnderscoreNamingConvention();

    private JsonLowerUnderscoreNamingConvention()
    {
    }

    public override string ConvertName(string name)
    {
        // Splits before every capital except the first character, so "UserId" gives "user_id" and
        // "URL" gives "u_r_l".
        string[] result = Regex.Split(name, @"(?<!^)(?=[A-Z])").Select(str => str.ToLower()).ToArray();
        return string.Join("_", result);
    }
}
