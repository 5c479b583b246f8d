/*
 * Finds the configuration section named after a class type in lower case, then binds that section
 * onto an existing options object; for example, a type named ServerOptions reads section
 * "serveroptions".
 */
using Microsoft.Extensions.Configuration;

namespace DORNEVAN.Common;

public static class ConfigurationExtensions
{
    public static IConfigurationSection GetSection<T>(this IConfiguration self) where T : class
    {
        ArgumentNullException.ThrowIfNull(self);
        var type = typeof(T);
        // ToLower uses the current culture.
        return self.GetSection(type.Name.ToLower());
    }

    public static void BindConfigurationSection<T>(this IConfiguration self, T options) where T : class
    {
        ArgumentNullException.ThrowIfNull(self);
        var section = self.GetSection<T>();
        section.Bind(options);
    }
}
