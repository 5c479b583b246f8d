/*
 * Persists options objects into one shared JSON settings file. UpdateAsync reads the whole file
 * into a dictionary, applies a caller's changes to an options instance, stores that instance under
 * a key derived from its type, and rewrites the file. Sections for other option types are read
 * back as generic JSON values and written out again, so one call changes only its own section.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Json;
using DORNEVAN.Presentation.Common.Json;
using Microsoft.Extensions.Options;

namespace DORNEVAN.Presentation.Wpf.Common;

internal class DefaultSettingsInteropService : ISettingsInteropService
{
    private readonly string applicationOptionsPath;
    private readonly JsonSerializerOptions serializerOptions;

    public DefaultSettingsInteropService(string applicationOptionsPath)
    {
        if (string.IsNullOrWhiteSpace(applicationOptionsPath))
        {
            throw new ArgumentException($"argument cannot be null, empty or whitespace", nameof(applicationOptionsPath));
        }

        this.applicationOptionsPath = applicationOptionsPath;
        // The color converter lets option types that hold WPF colors serialize and deserialize
        // with these options.
        this.serializerOptions = JsonSerializerOptionsBuilder
            .Create(JsonSerializerDefaults.General)
            .AddConverter(new WpfColorJsonSerializer());
    }

    public async Task UpdateAsync<T>(IOptions<T> options, Action<T> bulkUpdate, CancellationToken ct)
        where T : class, new()
    {
        try
        {
            IDictionary<string, object>? settings;

            // OpenOrCreate turns a missing file into an empty one, which DeserializeOrDefaultAsync
            // then turns into an empty dictionary.
            using (var sreader = new FileStream(this.applicationOptionsPath, FileMode.OpenOrCreate, FileAccess.Read))
            {
                settings = await this.DeserializeOrDefaultAsync(sreader, ct).FreeContext();
            }

            // Covers a file whose JSON content is the literal null.
            if (settings is null)
            {
                settings = new Dictionary<string, object>();
            }

            bulkUpdate(options.Value);

            // The key is the lowercased type name, so a type named DisplayOptions is stored under
            // displayoptions.
            var jsonKey = typeof(T).Name.ToLower();

            if (!settings.ContainsKey(jsonKey))
            {
                settings.Add(jsonKey, options.Value);
            }
            else
            {
                settings[jsonKey] = options.Value;
            }

            // Create truncates the file, so the whole dictionary is written back, not just this
            // section.
            using var swriter = new FileStream(this.applicationOptionsPath, FileMode.Create, FileAccess.Write);

            await JsonSerializer.SerializeAsync(swriter, settings, this.serializerOptions, ct);
        }
        catch (Exception ex)
        {
            // Every failure, cancellation included, surfaces as a plain Exception with the
            // original as its inner exception.
            throw new Exception($"Error writing application settings: {ex.Message}", ex);
        }
    }

    /// <summary>
    /// An empty file yields an empty dictionary; any other read failure propagates. The next write
    /// then holds only the current type's entry.
    /// </summary>
    private async Task<IDictionary<string, object>> DeserializeOrDefaultAsync(Stream stream, CancellationToken ct)
    {
        try
        {
            return await JsonSerializer.DeserializeAsync<IDictionary<string, object>>(stream, this.serializerOptions, ct);
        }
        catch (JsonException) when (stream.Length == 0)
        {
            return new Dictionary<string, object>();
        }
    }
}
