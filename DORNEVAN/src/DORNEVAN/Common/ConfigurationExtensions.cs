using Microsoft.Extensions.Configuration;

namespace DORNEVAN.Common.Configuration;

/// <summary>
/// IConfiguration extensions
/// </summary>
public static class ConfigurationExtensions
{
    /// <summary>
    /// allows easy instance class to configuration section.
    /// myService = configure.GetSection myService(IMyService).
    /// </summary>
    /// <typeparam name="T">class type</typeparam>
    /// <param name="self">configuration</param>
    /// <returns>configuration section</returns>
    public static IConfigurationSection GetSection<T>(this IConfiguration self)
        where T : class
    {
        ArgumentNullException.ThrowIfNull(self, nameof(self));

        // The key is the simple type name in lowercase, e.g. MyService reads "myservice". Types
        // with the same name in different namespaces therefore share one section.
        return self.GetSection(typeof(T)
            .Name
            .ToLower());
    }

    /// <summary>
    /// bind configuration
    /// </summary>
    /// <typeparam name="T">class type</typeparam>
    /// <param name="self">configuration</param>
    public static void BindConfigurationSection<T>(
        this IConfiguration self, T options) where T : class
    {
        ArgumentNullException.ThrowIfNull(self, nameof(self));

        // T comes from the static type of options, so a derived instance passed as its base type
        // binds the base type's section.
        GetSection<T>(self)
            .Bind(options);
    }
}
