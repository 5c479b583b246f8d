using System.Text.Json.Serialization;

namespace DORNEVAN.Bussiness.Logic.Firmware.Internals;

/// <summary>
/// Source-generated JSON metadata for the Nordic DFU manifest (manifest.json).
/// </summary>
[JsonSerializable(typeof(JsonRoot))]
internal sealed partial class SerializationContext : JsonSerializerContext
{
}
