/*
 * Reads Nordic secure DFU packages from a zip archive. The manifest entry is deserialized with
 * System.Text.Json into the JsonRoot, JsonManifest and JsonDfuContents classes.
 * SecureDfuManifestSupplier then validates the combination of parts and converts each present part
 * into a SecureDfuContent tagged with its DfuType. SecureDfuArchiveReader holds the open
 * ZipArchive for its lifetime, and the Init and Firmware names of a content select which entries
 * get decompressed into memory streams. Extraction reports missing entries and open, read or write
 * failures as Results carrying an exception rather than throwing them.
 */
using System;
using System.Buffers;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Threading;

using DotNext.Buffers;

namespace DORNEVAN.Bussiness.Logic.Firmware.Internals;

/// <summary>
/// One manifest part: bin_file names the firmware image entry and dat_file names the init packet
/// entry inside the archive.
/// </summary>
internal sealed class JsonDfuContents
{
    [JsonPropertyName("bin_file")]
    public string BinFile { get; set; }

    [JsonPropertyName("dat_file")]
    public string DatFile { get; set; }
}

/// <summary>
/// A property stays null when its key is absent from the JSON; SecureDfuManifestSupplier uses that
/// null to decide which parts the package contains.
/// </summary>
internal sealed class JsonManifest
{
    [JsonPropertyName("softdevice")]
    public JsonDfuContents SoftDevice { get; set; }

    [JsonPropertyName("bootloader")]
    public JsonDfuContents Bootloader { get; set; }

    [JsonPropertyName("application")]
    public JsonDfuContents Application { get; set; }
}

/// <summary>
/// Top-level JSON object; the parts sit under its "manifest" key.
/// </summary>
internal sealed class JsonRoot
{
    [JsonPropertyName("manifest")]
    public JsonManifest Manifest { get; set; }
}

/// <summary>
/// Synchronous counterpart of SecureDfuManifestSupplierAsync: deserializes the whole stream with
/// the type info from SerializationContext, then delegates validation and conversion.
/// </summary>
internal readonly struct SecureDfuManifestSupplierSync : DotNext.ISupplier<Stream, SecureDfuManifest>
{
    public static readonly SecureDfuManifestSupplierSync Default = default;

    ///<inheritdoc/>
    public SecureDfuManifest Invoke(Stream stream)
    {
        var jsonTypeInfo = SerializationContext.Default.JsonRoot;

        // A document whose root is the JSON literal null deserializes to null and is turned into
        // an InvalidOperationException here.
        var root = JsonSerializer.Deserialize(stream, jsonTypeInfo) ?? throw new InvalidOperationException("Unable to parse input nRF DFU manifest");

        // SecureDfuManifestSupplier has no fields, so a default instance is enough.
        var supplier = default(SecureDfuManifestSupplier);
        return supplier.Invoke(root.Manifest);
    }
}

internal readonly struct SecureDfuManifestSupplierAsync : DotNext.ISupplier<Stream, CancellationToken, ValueTask<SecureDfuManifest>>
{
    public static readonly SecureDfuManifestSupplierAsync Default = default;

    ///<inheritdoc/>
    public async ValueTask<SecureDfuManifest> Invoke(Stream stream, CancellationToken cancellationToken)
    {
        var jsonTypeInfo = SerializationContext.Default.JsonRoot;

        var root = await JsonSerializer.DeserializeAsync(stream, jsonTypeInfo, cancellationToken).ConfigureAwait(false) ?? throw new InvalidOperationException("Unable to parse input nRF DFU manifest");

        var supplier = default(SecureDfuManifestSupplier);
        return supplier.Invoke(root.Manifest);
    }
}

/// <summary>
/// Converts the deserialized manifest into a SecureDfuManifest, validating first so that a rejected
/// combination never produces a manifest.
/// </summary>
internal readonly struct SecureDfuManifestSupplier : DotNext.ISupplier<JsonManifest, SecureDfuManifest>
{
    ///<inheritdoc/>
    public SecureDfuManifest Invoke(JsonManifest jsonManifest)
    {
        ValidateDFU(jsonManifest);

        return new SecureDfuManifest(
            InitializeDfu(jsonManifest.SoftDevice),
            InitializeDfu(jsonManifest.Bootloader, DfuType.Bootloader),
            InitializeDfu(jsonManifest.Application, DfuType.Application)
        );
    }

    /// <summary>
    /// The one-argument overload tags the part as SoftDevice and is called only for the softdevice
    /// key.
    /// </summary>
    private static SecureDfuContent? InitializeDfu(JsonDfuContents contents) => InitializeDfu(contents, DfuType.SoftDevice);

    private static SecureDfuContent? InitializeDfu(JsonDfuContents contents, DfuType type)
    {
        // A missing part yields null, which leaves that slot of SecureDfuManifest empty; DatFile
        // becomes Init and BinFile becomes Firmware.
        return contents == null ? null : new SecureDfuContent
        {
            Type = type,
            Init = contents.DatFile,
            Firmware = contents.BinFile,
        };
    }

    /// <summary>
    /// Bootloader and application may not appear together, whether or not a SoftDevice is also
    /// present, and at least one part must exist. For example, SoftDevice plus application passes
    /// and SoftDevice plus bootloader passes. All three parts throw because bootloader and
    /// application are both set.
    /// </summary>
    private static void ValidateDFU(JsonManifest manifest)
    {
        var hasSoftDevice = manifest.SoftDevice != null;
        var hasBootloader = manifest.Bootloader != null;
        var hasApplication = manifest.Application != null;

        if (hasBootloader && hasApplication)
        {
            throw new InvalidOperationException("DFU package cannot be Bootloader + Application only");
        }

        if (!hasBootloader && !hasSoftDevice && !hasApplication)
        {
            throw new InvalidOperationException("DFU package must define type or types of updates");
        }
    }
}

/// <summary>
/// Owns a ZipArchive opened for reading; Dispose closes it, so entries must be read before then.
/// </summary>
public sealed class SecureDfuArchiveReader : IDisposable
{
    private readonly ZipArchive zipArchive;

    public SecureDfuArchiveReader(FileInfo fileInfo)
    {
        ArgumentNullException.ThrowIfNull(fileInfo);

        // ZipArchive takes over the stream from OpenRead and, being constructed without leaveOpen,
        // closes it when disposed.
        zipArchive = new ZipArchive(fileInfo.OpenRead(), ZipArchiveMode.Read);
    }

    /// <inheritdoc/>
    public void Dispose() => zipArchive.Dispose();

    /// <summary>
    /// Вовзращает результат Nordic DFU манифеста
    /// </summary>
    public async ValueTask<Result<SecureDfuManifest>> GetManifestAsync(CancellationToken cancellationToken)
    {
        // The first entry whose name ends in "manifest.json" is used, wherever it sits in the
        // archive; without one, the method throws instead of returning a failed Result.
        var manifestFile = zipArchive.Entries
            .Where(e => e.Name.EndsWith("manifest.json"))
            .FirstOrDefault() ?? throw new InvalidOperationException("Invalid zip archive selected: no manifest file");

        using var manifestFileStream = manifestFile.Open();

        // The entry stream is disposed when the method returns, which is after the awaited
        // deserialization has finished reading it.
        return await SecureDfuManifestSupplierAsync.Default.Invoke(manifestFileStream, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Декомпресирует init-пакет nrf-dfu прошивки
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ValueTask<Result<Stream>> DecompressInitPacketAsync(SecureDfuContent content, CancellationToken cancellationToken)
    {
        return GetStreamArchivePath(content.Init, cancellationToken);
    }

    /// <summary>
    /// Декомпресирует бинарную часть nrf-dfu прошивки
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ValueTask<Result<Stream>> DecompressFirmwarePacketAsync(SecureDfuContent content, CancellationToken cancellationToken)
    {
        return GetStreamArchivePath(content.Firmware, cancellationToken);
    }

    /// <summary>
    /// Copies the first entry whose name ends with path into a new MemoryStream in chunks from a
    /// pooled buffer. If cancellation is requested before the start, the method returns an
    /// OperationCanceledException Result; later cancellation reaches the read and write calls
    /// through cancellationToken.
    /// </summary>
    private async ValueTask<Result<Stream>> GetStreamArchivePath(string path, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            // Returning an exception object yields a failed Result through an implicit conversion,
            // here and on each error path below.
            return new OperationCanceledException("File selection from zip archive has been cancelled", cancellationToken);
        }

        var charPool = ArrayPool<byte>.Shared;

        // Matching uses EndsWith on the entry name, so a path of "app.bin" also matches an entry
        // named "myapp.bin", and the first match wins.
        var dataFile = zipArchive.Entries
            .Where(e => e.Name.EndsWith(path))
            .FirstOrDefault();

        if (dataFile == null)
        {
            return new InvalidOperationException($"Invalid zip archive selected: unable to find required file [{path}]");
        }

        var memoryStream = new MemoryStream();
        // Result.Try captures an exception thrown by Open into a failed Result instead of letting
        // it escape.
        var fileStream = Result.Try(dataFile.Open);

        if (!fileStream)
        {
            return new InvalidOperationException($"Unable to open requested zip file entry; file: [{path}]");
        }

        // MemoryOwner rents a 256-byte buffer from ArrayPool<byte>.Shared and returns it on
        // dispose.
        using var memoryOwner = new MemoryOwner<byte>(charPool, 256);

        int readThisTime;

        using var zipStream = fileStream.Value;

        // The loop stops after a read returns 0, the end of the entry. An entry of 600 bytes read
        // as 256, 256, 88 and 0 takes four passes, and the last pass writes an empty slice.
        do
        {
            var read = await zipStream.ReadAsync(memoryOwner.Memory, cancellationToken).ToResult(true).ConfigureAwait(false);
            if (!read)
            {
                return new InvalidOperationException("Failed to read data from compressed stream");
            }

            readThisTime = read.Value;

            // Only the bytes actually read are copied, so a short final read does not append
            // leftover bytes from the previous chunk.
            var wasWriteSuccess = await memoryStream.WriteAsync(memoryOwner.Memory.Slice(0, readThisTime), cancellationToken).ToResult(true).ConfigureAwait(false);

            if (!wasWriteSuccess)
            {
                return new InvalidOperationException("Failed to write data to uncompressed stream (from compressed)");
            }

        } while (readThisTime > 0);

        // The MemoryStream converts implicitly into a successful Result<Stream>.
        return memoryStream;
    }
}
