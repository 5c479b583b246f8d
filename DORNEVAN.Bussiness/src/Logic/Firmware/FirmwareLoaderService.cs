/*
 * Turns a firmware file path into a FirmwareLoaderResult that carries the detected firmware type,
 * a validation status and, on success, a model. RunAsync first rejects blank paths, unknown
 * extensions and missing files with ready-made results, then hands the path to one of three
 * builders chosen by extension. The XBin builder reads the whole file into memory and maps each
 * parser exception to its own status. The Classic builder parses Intel HEX, builds binaries and
 * checks for a CRC, and the Nordic DFU builder reads the manifest of a zip package. Every status
 * other than Valid comes with a null model.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Bussiness.Logic.Firmware.Internals;
using DORNEVAN.Common;

using IglaLib.StmX;

using HexLib;
using HexLib.Binary;

namespace DORNEVAN.Bussiness.Logic.Firmware;

internal static class FirmwareLoaderService
{
    /// <summary>
    /// Checks run in a fixed order, so the first failing one sets the status: a path of "fw.txt"
    /// that does not exist reports InvalidFileType, not FileNotExists, because the extension is
    /// tested before the disk. Early exits are wrapped with Task.FromResult, so only the builders
    /// do asynchronous work.
    /// </summary>
    public static Task<FirmwareLoaderResult> RunAsync(string path, CancellationToken ct = default)
    {
        // A null, empty or whitespace path is reported as a missing file with type Unknown.
        if (string.IsNullOrWhiteSpace(path))
        {
            return Task.FromResult(new FirmwareLoaderResult(
                firmwareType: FirmwareType.Unknown,
                firmwareValidation: FirmwareValidation.FileNotExists,
                model: null
            ));
        }

        FirmwareType expectedFirmwateType = path.SelectByExtension();

        if (expectedFirmwateType == FirmwareType.Unknown)
        {
            return Task.FromResult(new FirmwareLoaderResult(
                firmwareType: expectedFirmwateType,
                firmwareValidation: FirmwareValidation.InvalidFileType,
                model: null
            ));
        }

        // A missing file still reports the type derived from the extension, so FileNotExists here
        // comes paired with XBin, Classic or NordicDFU rather than Unknown.
        if (!File.Exists(path))
        {
            return Task.FromResult(new FirmwareLoaderResult(
                firmwareType: expectedFirmwateType,
                firmwareValidation: FirmwareValidation.FileNotExists,
                model: null));
        }

        var firmwareType = path.SelectByExtension();

        // Each recognised type has its own builder; the default arm returns Unknown with
        // FileNotExists.
        return firmwareType switch
        {
            FirmwareType.XBin => CreateXBinFirmwareModel(path, ct),
            FirmwareType.Classic => CreateClassicFirmwareModel(path, ct),
            FirmwareType.NordicDFU => CreateNordicDFUFirmwareModel(path, ct),
            _ => Task.FromResult(new FirmwareLoaderResult(FirmwareType.Unknown, FirmwareValidation.FileNotExists, null)),
        };
    }

    /// <summary>
    /// Reads the whole file into one buffer sized from the stream length and passes it to
    /// XBinFileProvider. The catch clauses turn each parser exception into a distinct status; for
    /// example, XBinFileParserInvalidCrcException becomes ErrorCrc. The specific clauses must stay
    /// above catch (Exception), which turns anything else, including an OperationCanceledException
    /// raised through ct, into ErrorParsing.
    /// </summary>
    private static async Task<FirmwareLoaderResult> CreateXBinFirmwareModel(string path, CancellationToken ct)
    {
        try
        {
            // FileShare.ReadWrite lets the file be opened even while another handle has it open
            // for reading or writing.
            using var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var length = (int)fileStream.Length;
            var memory = new Memory<byte>(new byte[length]);
            await fileStream.ReadAsync(memory, ct).FreeContext();
            var xBinFile = XBinFileProvider.CreateFromBytes(memory);

            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.XBin,
                firmwareValidation: FirmwareValidation.Valid,
                model: new XBinFirmwareModel(xBinFile)
            );
        }
        catch (XBinFileParserReadFileException)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.XBin,
                firmwareValidation: FirmwareValidation.ErrorParsing,
                model: null
            );
        }
        catch (XBinFileParserInvalidFileSizeException)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.XBin,
                firmwareValidation: FirmwareValidation.ErrorInvalidFileSize,
                model: null
            );
        }
        catch (XBinFileParserInvalidCrcException)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.XBin,
                firmwareValidation: FirmwareValidation.ErrorCrc,
                model: null
            );
        }
        catch (XBinFileParserMaxFileFormatRevisionException)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.XBin,
                firmwareValidation: FirmwareValidation.ErrorInvalidMetadata,
                model: null
            );
        }
        catch (XBinFileParserMaxMetadataRevisionException)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.XBin,
                firmwareValidation: FirmwareValidation.ErrorInvalidRevision,
                model: null
            );
        }
        catch (XBinFileParserParseMetadataException)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.XBin,
                firmwareValidation: FirmwareValidation.ErrorParsingMetadata,
                model: null
            );
        }
        catch (Exception)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.XBin,
                firmwareValidation: FirmwareValidation.ErrorParsing,
                model: null
            );
        }
    }

    /// <summary>
    /// Unlike the XBin builder, this path has no try/catch, so exceptions from the parser, the
    /// binary builder or the metadata factory reach the caller instead of becoming a status. A null
    /// parser and a parser whose Valid flag is false both map to ErrorParsing.
    /// </summary>
    private static async Task<FirmwareLoaderResult> CreateClassicFirmwareModel(string path, CancellationToken ct)
    {
        var intelHexParser = await IntelHexParser.FromFileAsync(path, false, ct).FreeContext();

        if(intelHexParser == null)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.Classic,
                firmwareValidation: FirmwareValidation.ErrorParsing,
                model: null
            );
        }

        if(!intelHexParser.Valid)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.Classic,
                firmwareValidation: FirmwareValidation.ErrorParsing,
                model: null
            );
        }

        // The binary image is built only after the parse is known to be valid; a null result maps
        // to ErrorMakeBinary, and binaries without a defined CRC map to ErrorCrc.
        var intelHexBinaries = IntelHexBinaries.FromIntelHexParser(intelHexParser);

        if(intelHexBinaries == null)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.Classic,
                firmwareValidation: FirmwareValidation.ErrorMakeBinary,
                model: null
            );
        }

        if(!intelHexBinaries.CRCDefined)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.Classic,
                firmwareValidation: FirmwareValidation.ErrorCrc,
                model: null
            );
        }

        // Metadata is read from the parser, not from the binaries, and is handed to the model
        // together with the binaries.
        var stmFirmwareInfo = IglaLib.STMFirmwareInfoFactory.FromData(intelHexParser.GetMetainformationData());

        return new FirmwareLoaderResult(
            firmwareType: FirmwareType.Classic,
            firmwareValidation: FirmwareValidation.Valid,
            model: new ClassicFirmwareModel(stmFirmwareInfo, intelHexBinaries)
        );
    }

    /// <summary>
    /// The archive reader is disposed when this method returns; the model receives only the path
    /// and the manifest, not the open archive.
    /// </summary>
    private static async Task<FirmwareLoaderResult> CreateNordicDFUFirmwareModel(string path, CancellationToken ct)
    {
        using var archiveReader = new SecureDfuArchiveReader(new FileInfo(path));

        var manifestResult = await archiveReader.GetManifestAsync(ct).ConfigureAwait(false);

        // A failed manifest result maps to ErrorParsingMetadata; exceptions thrown by
        // GetManifestAsync, such as for an archive with no manifest entry, are not caught here.
        if(!manifestResult)
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.NordicDFU,
                firmwareValidation: FirmwareValidation.ErrorParsingMetadata,
                model: null
            );
        }

        var manifest = manifestResult.Value;

        // A manifest with no application part, for example one carrying only a SoftDevice and a
        // bootloader, is reported as ErrorParsing.
        if (!manifest.Has(Domain.DeviceInteraction.DfuType.Application))
        {
            return new FirmwareLoaderResult(
                firmwareType: FirmwareType.NordicDFU,
                firmwareValidation: FirmwareValidation.ErrorParsing,
                model: null
            );
        }

        return new FirmwareLoaderResult(
            firmwareType: FirmwareType.NordicDFU,
            firmwareValidation: FirmwareValidation.Valid,
            model: new NordicDFUFirmwareModel(path, manifest)
        );
    }
}
