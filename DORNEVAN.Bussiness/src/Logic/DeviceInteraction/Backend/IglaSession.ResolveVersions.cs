/*
 * Reads the radio module's firmware version, revision date and serial number, and builds the
 * UIMP10 commands for protocol version selection, bootloader jump, flash erase and flash write.
 * Each async reader first checks cancellation and awaits ReconnectAsync. It then either pulls a
 * BLE service through IBleServiceReaderExtension with a 2500 ms timeout, or sends a
 * SettingReadRequest through GetParamV2Async. Failures are returned as exceptions converted into a
 * failed Result, not thrown. Each command method builds a header whose destination is
 * OverrideDestType or a default, then makes a deserialization pipeline from that same header. It
 * turns the command into a device command with PrepareCommand and runs it on a new
 * DeviceOperation.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using DORNEVAN.Transport;
using DORNEVAN.Transport.Extensions;
using HexLib;
using IglaLib;
using GC = Author.GlobalConf;
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

partial class IglaSession
{
    /// <summary>
    /// Gets the version from the FirmwareVersion BLE service and parses the raw bytes with
    /// FirmwareNumericVersion.FromData; a device whose LowLevelDevice does not implement
    /// IBleServiceReaderExtension yields a failed result.
    /// </summary>
    internal async ValueTask<Result<FirmwareNumericVersion>> GetNRFVersionFromServiceAsync(
        CancellationToken cancellationToken)
    {
        // Checked before reconnecting, so an already cancelled call makes no connection attempt.
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);

        if (!await ReconnectAsync(cancellationToken: cancellationToken))
            return new InvalidOperationException("Failed to connect to device");


        // The type pattern both tests and binds the reader; any transport without BLE service
        // reading stops here.
        if (Device.LowLevelDevice is not IBleServiceReaderExtension socket)
            return new InvalidOperationException(
                "Failed to get BLE service reader: e.g current device is not connected via BLE interface");

        var dataRead = await socket.PullFromServiceAsync(DataServiceType.FirmwareVersion,
            TimeSpan.FromMilliseconds(2500), cancellationToken);
        // The read result is tested as a boolean; on failure only a message is returned and the
        // read's own exception is not attached.
        if (!dataRead)
            return new InvalidOperationException("Unable to read version data from BLE service");

        return FirmwareNumericVersion.FromData(dataRead.Value.AsReadOnlySpan());
    }

    /// <summary>
    /// Follows the same steps as the version reader, but pulls the SoftwareRevision service and
    /// decodes it into a DateTime with GetDateFromSoftwareRevision.
    /// </summary>
    internal async ValueTask<Result<DateTime>> GetNRFRevisionFromServiceAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);

        if (!await ReconnectAsync(cancellationToken: cancellationToken))
            return new InvalidOperationException("Failed to connect to device");


        if (Device.LowLevelDevice is not IBleServiceReaderExtension socket)
            return new InvalidOperationException(
                "Failed to get BLE service reader: e.g current device is not connected via BLE interface");

        var dataRead = await socket.PullFromServiceAsync(DataServiceType.SoftwareRevision,
            TimeSpan.FromMilliseconds(2500), cancellationToken);
        if (!dataRead)
            return new InvalidOperationException("Unable to read revision data from service", dataRead.Exception);

        return NRFFirmwareFeatures.GetDateFromSoftwareRevision(dataRead.Value.AsReadOnlySpan());
    }

    /// <summary>
    /// Wired path: asks for the RF_FIRMWARE_VERSION parameter as a protocol request instead of
    /// reading a BLE service, and parses the reply's Data with the same FromData used on the BLE
    /// path.
    /// </summary>
    private async ValueTask<Result<FirmwareNumericVersion>> GetNrfVersionV2WiredAsync(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);

        if (!await ReconnectAsync(cancellationToken: cancellationToken))
            return new InvalidOperationException("Failed to connect to device");


        // Retry count and timeout come from the caller's arguments; the destination is the radio
        // module unless OverrideDestType is set.
        var getversionReq = new SettingReadRequest()
        {
            Destination = OverrideDestType ?? DEST_CODE.RADIO_MODULE,
            Parameter = PARAM_ID.RF_FIRMWARE_VERSION,
            MaxRetryCount = argument.MaxRetryCount,
            Timeout = argument.Timeout
        };
        var getVersion = await GetParamV2Async(
            getversionReq
            , cancellationToken);

        // Wraps the request failure so the caller sees which read failed, with the cause as inner
        // exception.
        if (getVersion.IsFailed)
            return new InvalidOperationException("Failed to get NRF version from radio module", getVersion.Exception);

        return FirmwareNumericVersion.FromData(getVersion.Value.Data);
    }

    /// <summary>
    /// Same BLE read as GetNRFVersionFromServiceAsync, except that a failed read returns the read's
    /// exception directly instead of wrapping it.
    /// </summary>
    private async ValueTask<Result<FirmwareNumericVersion>> GetNrfVersionV2WirelessAsync(
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);

        if (!await ReconnectAsync(cancellationToken: cancellationToken))
            return new InvalidOperationException("Failed to connect to device");


        if (Device.LowLevelDevice is not IBleServiceReaderExtension socket)
            return new InvalidOperationException(
                "Failed to get BLE service reader from device");

        var dataRead = await socket.PullFromServiceAsync(DataServiceType.FirmwareVersion,
            TimeSpan.FromMilliseconds(2500), cancellationToken);
        if (!dataRead)
            return dataRead.Exception;

        return FirmwareNumericVersion.FromData(dataRead.Value.AsReadOnlySpan());
    }

    /// <summary>
    /// BLE revision read that returns the read's exception directly on failure, like the wireless
    /// version reader.
    /// </summary>
    private async ValueTask<Result<DateTime>> GetNrfRevisionV2WirelessAsync(
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);

        if (!await ReconnectAsync(cancellationToken: cancellationToken))
            return new InvalidOperationException("Failed to connect to device");

        if (Device.LowLevelDevice is not IBleServiceReaderExtension socket)
            return new InvalidOperationException(
                "Failed to get BLE service reader from device");
        var dataRead = await socket.PullFromServiceAsync(DataServiceType.SoftwareRevision,
            TimeSpan.FromMilliseconds(2500), cancellationToken);
        if (!dataRead)
            return dataRead.Exception;

        return NRFFirmwareFeatures.GetDateFromSoftwareRevision(dataRead.Value.AsReadOnlySpan());
    }

    /// <summary>
    /// Wired revision read: requests RF_FIRMWARE_REVISION and decodes the reply with
    /// STMFirmwareDateVersion.FromHexData from offset 0, keeping only its Date. This decoder
    /// differs from the one the BLE revision path uses.
    /// </summary>
    private async ValueTask<Result<DateTime>> GetNrfRevisionV2WiredAsync(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);

        if (!await ReconnectAsync(cancellationToken: cancellationToken))
            return new InvalidOperationException("Failed to connect to device");

        var getversionReq = new SettingReadRequest()
        {
            Destination = OverrideDestType ?? DEST_CODE.RADIO_MODULE,
            Parameter = PARAM_ID.RF_FIRMWARE_REVISION,
            MaxRetryCount = argument.MaxRetryCount,
            Timeout = argument.Timeout
        };
        var getRevision = await GetParamV2Async(
            getversionReq
            , cancellationToken);

        if (getRevision.IsFailed)
            return new InvalidOperationException("Failed to get NRF revision from radio module", getRevision.Exception);

        // Offset 0 means the date is decoded from the start of the reply data.
        return STMFirmwareDateVersion.FromHexData(getRevision.Value.Data, 0).Date;
    }

    /// <summary>
    /// Gets the serial number from the ManufactoryInfo BLE service after checking that the device
    /// can serve it.
    /// </summary>
    private async ValueTask<Result<string>> GetSerialNumberFromNRF52ServiceAsync(
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);

        if (!await ReconnectAsync(cancellationToken: cancellationToken))
            return new InvalidOperationException("Failed to connect to device");

        if (Device.LowLevelDevice is not IBleServiceReaderExtension socket)
            return new InvalidOperationException(
                "Failed to get BLE service reader: e.g current device is not connected via BLE interface");

        // Proceeds when the device type is NRF-only. For any other type, the version in
        // NRFVersionProperty.Value must report manufactory info support, so that property is read
        // before the service is pulled.
        if (!Device.NRFDeviceType.IsDeviceNRFOnly() &&
            !RfFirmwareFeatures.IsManufactoryInfoSupported(Device.NRFVersionProperty.Value))
            return new InvalidOperationException(
                "Unable to get manufactory info srvice from BLE device");

        var dataRead = await socket.PullFromServiceAsync(DataServiceType.ManufactoryInfo,
            TimeSpan.FromMilliseconds(2500), cancellationToken);
        if (!dataRead)
            return new InvalidOperationException("Unable to read serial number from service", dataRead.Exception);

        // The service payload is decoded as UTF-8 text by GetManufactoryInfoFromBleUtf8Data.
        return GetManufactoryInfoFromBleUtf8Data(dataRead.Value.AsReadOnlySpan());
    }

    /// <summary>
    /// Synchronous and without reconnecting: the serial number is parsed from the local name in the
    /// advertising data the low-level device already holds.
    /// </summary>
    private Result<string> GetSerialNumberFromNRF51AdvertisingData()
    {
        var managefactory = NRFFirmwareFeatures.TryGetManufactoryInfoFromAdvertisingName(Device.LowLevelDevice.AdvertisingData.LocalName);
        // A null from the parser means no manufactory info could be taken from the name.
        if (managefactory == null)
            return new InvalidOperationException("Failed to get manufactory info from advertising data");
        return managefactory;
    }

    /// <summary>
    /// Sends VERSION_SEL with the requested major and minor numbers to the radio module by default,
    /// and parses the reply into a NumericVersion with SetProtocolParser10. The method is not async
    /// and returns ExecuteAsync's ValueTask directly.
    /// </summary>
    public ValueTask<Result<NumericVersion>> SetProtocolVersionAsync(CommandArguments<VersionInfo> argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled<NumericVersion>(cancellationToken);

        var input = argument.Input;

        var common = new
            CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_NRF>, SetProtocolVersionContents10
            >(
                new UIMP10Header<COMMAND_CODE_NRF>(new GC.SourcePart(OverrideSourceCode),
                    new GC.DestinationPart(OverrideDestType ?? DEST_CODE.RADIO_MODULE),
                    COMMAND_CODE_NRF.VERSION_SEL), new SetProtocolVersionContents10(input.Major, input.Minor)

            );


        // The prepass is built from the header of the command being sent; the parser is passed as
        // its default value.
        var deserializationPipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
            SetProtocolParser10, NumericVersion>(
            new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(common.Header), default
        );

        var op = new DeviceOperation<NumericVersion>(Device);
        // The composite command struct is passed by in-reference to be serialized for this device.
        var deviceCommand = PrepareCommand.FromStruct(Device, in common);
        return op.ExecuteAsync(deviceCommand, deserializationPipeline, argument, cancellationToken);
    }




    /// <summary>
    /// Sends IN_RESET, by default to the bootloader, carrying the input revision and the version
    /// converted with ToUInt(true).
    /// </summary>
    public ValueTask<Result> JumpToBootloaderV1(CommandArguments<JumpToBootloaderData> argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);

        var input = argument.Input;

        var common = new
            CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_NRF>, JumpToBootloaderContents10
            >(
                new UIMP10Header<COMMAND_CODE_NRF>(new GC.SourcePart(OverrideSourceCode),
                    new GC.DestinationPart(OverrideDestType ?? DEST_CODE.BOOTLOADER),
                    COMMAND_CODE_NRF.IN_RESET), new(input.Revision, input.Version.ToUInt(true))

            );


        // Only a header prepass is configured and no parser, so success carries no value.
        var deserializationPipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>

        >(
            new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(common.Header)
        );

        var op = new DeviceOperation(Device);
        var deviceCommand = PrepareCommand.FromStruct(Device, in common);
        return op.ExecuteAsync(deviceCommand, deserializationPipeline, argument, cancellationToken);
    }

    /// <summary>
    /// Flash erase sends a bare header with no contents block; the reply goes through
    /// EraseFlashParser10.
    /// </summary>
    public ValueTask<Result> EraseFlashAsyncV10(CommandArguments<EraseFlashData> argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);

        // The header alone is the whole command here, and the prepass below is built from that
        // same struct.
        var common = new
            UIMP10Header<COMMAND_CODE_NRF>(new GC.SourcePart(OverrideSourceCode),
                new GC.DestinationPart(OverrideDestType ?? DEST_CODE.BOOTLOADER),
                COMMAND_CODE_NRF.FLASH_ERASE);

        var deserializationPipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
            EraseFlashParser10>(
            new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(common), default);

        var op = new DeviceOperation(Device);
        var deviceCommand = PrepareCommand.FromStruct(Device, in common);
        return op.ExecuteAsync(deviceCommand, deserializationPipeline, argument, cancellationToken);
    }

    /// <summary>
    /// Flash write sends FLASH_WRITE with the start address and length as contents, followed by the
    /// data bytes. The reply is parsed with UInt16BigEndianParserNoResult, so the returned Result
    /// carries no value.
    /// </summary>
    public ValueTask<Result> WriteFlashAsyncV10(CommandArguments<WriteFlashData> argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);

        var input = argument.Input;
        var common = new
            CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_NRF>, WriteFlashContentsBigEndian10
            >(
                new UIMP10Header<COMMAND_CODE_NRF>(new GC.SourcePart(OverrideSourceCode),
                    new GC.DestinationPart(OverrideDestType ?? DEST_CODE.BOOTLOADER),
                    COMMAND_CODE_NRF.FLASH_WRITE), new(input.StartAddress, (byte)input.Length)

            );


        var deserializationPipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
            UInt16BigEndianParserNoResult>(
            new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(common.Header), default);

        var op = new DeviceOperation(Device);
        // FromStructAndAdditionalData appends input.Bytes after the serialized header and
        // contents, so the byte count sent is independent of the length field above.
        var deviceCommand = PrepareCommand.FromStructAndAdditionalData(Device, in common, input.Bytes);
        return op.ExecuteAsync(deviceCommand, deserializationPipeline, argument, cancellationToken);
    }
}
