/*
 * Holds shared, process-wide option instances: plain defaults, web defaults, and a
 * case-insensitive set that maps property names to lower underscore form.
 */
using System.Text.Json;

namespace DORNEVAN.Common.Json;

public static class JsonSerializerOptionsProvider
{
    public static JsonSerializerOptions General { get; } = new(JsonSerializerDefaults.General);
    public static JsonSerializerOptions Web { get; } = new(JsonSerializerDefaults.Web);
    public static JsonSerializerOptions Undescore { get; } = JsonSerializerOptionsBuilder.Create(JsonSerializerDefaults.General)
        .SetCaseSensitive(false)
        .SetNamingConvention(JsonLowerUnderscoreNamingConvention.Default)
        .AsSerializerOptions();
}
