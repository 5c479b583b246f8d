/*
 * Maps resource marker types to their ResourceManager through a fixed registry built when the
 * class is first used. Type-based lookups return the registered manager or null. The runtime
 * variant falls back to a public static ResourceManager property found by reflection.
 * GetLocalizedStringUsingCulture reads one key for a culture and throws when no string is found.
 */
namespace DORNEVAN.I18N;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using DORNEVAN.I18N.AppBase;
using DORNEVAN.I18N.AppBase.Help;
using DORNEVAN.I18N.Controls;

public static class DynamicResourceResolving
{
    /// <summary>
    /// Built from key/value pairs, so registering the same type twice makes the constructor throw
    /// and the class fail to initialize. The shown members only read this dictionary after that.
    /// </summary>
    private static Dictionary<Type, ResourceManager> globalResManDict = new(
        [
            AddResourceManager<ApplicationSettings>(ApplicationSettings.ResourceManager),
            AddResourceManager<DeviceDetection>(DeviceDetection.ResourceManager),
            AddResourceManager<DeviceWorkbench>(DeviceWorkbench.ResourceManager),
            AddResourceManager<IglaSettings>(IglaSettings.ResourceManager),
            AddResourceManager<MainWindow>(MainWindow.ResourceManager),
            AddResourceManager<Update>(Update.ResourceManager),
            
            AddResourceManager<KeyCalculationHelp>(KeyCalculationHelp.ResourceManager),
            
            AddResourceManager<SharedControls>(SharedControls.ResourceManager),

            AddResourceManager<Validation>(Validation.ResourceManager),
        ]);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ResourceManager? GetStaticResourceManagerFromResourceType<T>()
    {
        return GetStaticResourceManagerFromResourceType(typeof(T));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ResourceManager? GetStaticResourceManagerFromResourceType(Type type)
    {
        // The lookup needs an exact type match, so a base or derived type of a registered type is
        // not found, and a null type throws.
        if (globalResManDict.TryGetValue(type, out var manager))
        {
            return manager;
        }

        return null;
    }

    /// <summary>
    /// For a type resolved at run time (a XAML type name): the registered manager, else the type's
    /// own static ResourceManager property; throws when it has neither.
    /// </summary>
    public static ResourceManager GetRuntimeResourceManagerFromResourceType(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);

        // Reflection runs only on a registry miss, and its result is not cached, so repeated
        // misses reflect each time.
        return GetStaticResourceManagerFromResourceType(type)
               ?? type.GetProperty(nameof(ResourceManager), BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as ResourceManager
               ?? throw new InvalidOperationException($"There is not resource manager associated with {type}");
    }

    public static string GetLocalizedStringUsingCulture(ResourceManager resourceManager, string key, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(resourceManager);
        ArgumentNullException.ThrowIfNull(cultureInfo);

        // GetString already falls back through parent cultures to the neutral resources; null here
        // means the key exists in none of them.
        return resourceManager.GetString(key, cultureInfo) ?? throw new InvalidOperationException("Unable to find localized string for resource");
    }

    /// <summary>
    /// Ties each manager to its marker type at compile time, so a registry key cannot be typed
    /// wrongly.
    /// </summary>
    private static KeyValuePair<Type, ResourceManager> AddResourceManager<T>(ResourceManager resourceManager)
    {
        return KeyValuePair.Create(typeof(T), resourceManager);
    }
}
