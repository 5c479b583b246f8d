/*
 * App update metadata read from JSON. Because every property is get-only, the JsonConstructor
 * attribute has System.Text.Json bind each constructor parameter to the property with the matching
 * name.
 */
using System.Text.Json.Serialization;

namespace DORNEVAN.Bussiness.Logic.AppUpdate;

internal class Metadata
{
    public string Version { get; }
    public string File { get; }
    public string Changelog { get; }
    public string MinVersion { get; }
    public bool Mandatory { get; }
    public string Checksum { get; }

    [JsonConstructor]
    public Metadata(string version, string file, string changelog, string minVersion, bool mandatory,
        string checksum)
    {
        Version = version;
        File = file;
        Changelog = changelog;
        MinVersion = minVersion;
        Mandatory = mandatory;
        Checksum = checksum;
    }
}
