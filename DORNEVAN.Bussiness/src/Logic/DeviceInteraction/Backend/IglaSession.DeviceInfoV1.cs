/*
 * Builds UIMP10-framed device commands that read status, version, revision and name information,
 * write a CRC range, and trigger a full reset. Most methods follow one sequence: return a
 * cancelled result if the token is already cancelled, build a header (alone or combined with a
 * payload), build a deserialization pipeline whose prepass is given that header, serialize the
 * frame with PrepareCommand.FromStruct, and pass data, pipeline and arguments to a DeviceOperation
 * bound to Device. Headers take their source from OverrideSourceCode and their destination from
 * OverrideDestType, which falls back to MAIN_CPU for STM commands and to BLUETOOTH for NRF
 * commands. GetSTMVersionV1Async instead reuses GetParamV1Async to read a setting.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using DORNEVAN.Mediator.Services.Logger;
using DORNEVAN.Transport;
using Author.GlobalConf;
using HexLib;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal partial class IglaSession
{
    /// <summary>
    /// Sends GET_STM_STATE as a header-only frame and parses the reply into SystemInfoStatus; the
    /// parser is passed as default, so its default value is used.
    /// </summary>
    public ValueTask<Result<SystemInfoStatus>> GetSTMStateV1Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        // Checking before any frame is built means an already-cancelled call allocates nothing and
        // completes synchronously with a cancelled result.
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled<SystemInfoStatus>(cancellationToken);
        var header = new UIMP10Header<COMMAND_CODE_NRF>(OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.MAIN_CPU,
            COMMAND_CODE_NRF.GET_STM_STATE);
        // The prepass is constructed from the same header value that is serialized on the next
        // lines, so request and expected reply share one source, destination and command code.
        var pipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
            GetSTMStateParser10, SystemInfoStatus>(new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(header),
            default);
        var operation = new DeviceOperation<SystemInfoStatus>(Device);
        var deviceData = PrepareCommand.FromStruct(Device, header);

        return
            operation
                .ExecuteAsync<DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
                        GetSTMStateParser10, SystemInfoStatus>, CommandArguments>(
                    deviceData, pipeline, argument, cancellationToken);
    }
    
    /// <summary>
    /// Writes a CRC for an address range with SET_UO_CRC; the reply carries no value, so the
    /// non-generic DeviceOperation and a pipeline without a result type are used.
    /// </summary>
    public ValueTask<Result> WriteCRCAsyncV10(CommandArguments<CRCData<ushort>> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);
        var input = argument.Input;
        // The header and the contents are wrapped in one composite so that FromStruct serializes
        // them together as a single frame.
        var struc = new CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_NRF>, WriteCrcContentsBidEndian10>(
            new UIMP10Header<COMMAND_CODE_NRF>(OverrideSourceCode,
                OverrideDestType ?? DEST_CODE.MAIN_CPU,
                COMMAND_CODE_NRF.SET_UO_CRC),
            new WriteCrcContentsBidEndian10(input.StartAddress, input.EndAddress, input.CRC)
        );
        // The prepass takes struc.Header rather than a separate header instance, keeping it tied
        // to what the composite actually sends.
        var pipeline =
            new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
                CRCResponseParser10>(
                new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(struc.Header),
                default
            );
        var operation = new DeviceOperation(Device);
        var data = PrepareCommand.FromStruct(Device, struc);
        return operation
            .ExecuteAsync<DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
                    CRCResponseParser10>, CommandArguments<CRCData<ushort>>>(data, pipeline,
                argument, cancellationToken);
    }
    
    /// <summary>
    /// Reads the DEVICE_SW parameter instead of sending a dedicated frame; this method is async
    /// because it awaits GetParamV1Async and converts its result.
    /// </summary>
    private async ValueTask<Result<FirmwareNumericVersion>> GetSTMVersionV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        // The exception is returned directly and converted implicitly to a failed result, instead
        // of using Result.Cancelled as the other methods do.
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);
        // Retry count and timeout are copied from the caller's arguments so the nested parameter
        // read honours the same limits.
        var readCmd = new SettingReadRequest
        {
            Destination = OverrideDestType ?? DEST_CODE.MAIN_CPU,
            Parameter = PARAM_ID.DEVICE_SW,
            MaxRetryCount = argument.MaxRetryCount, 
            Timeout = argument.Timeout
        };
        var r = await GetParamV1Async(readCmd, cancellationToken);
        // The result's boolean conversion reports success; on success the raw Data bytes are
        // decoded into a version, otherwise the read's exception is passed on unchanged.
        return r
            ? FirmwareNumericVersion.FromData(r.Value.Data)
            : r.Exception;
    }

    /// <summary>
    /// Uses the same GET_FW_VERSION command as GetNRFVersionV1Async, but with the Revision selector
    /// in a one-byte little-endian payload and a MAIN_CPU default destination, and parses the reply
    /// as a DateTime.
    /// </summary>
    private ValueTask<Result<DateTime>> GetSTMRevisionV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled<DateTime>(cancellationToken);
        var struc = new CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_NRF>,
            SingleDataLittleEndian<FW_VERSION, byte>>(new UIMP10Header<COMMAND_CODE_NRF>(OverrideSourceCode,
                OverrideDestType ?? DEST_CODE.MAIN_CPU,
                COMMAND_CODE_NRF.GET_FW_VERSION), new SingleDataLittleEndian<FW_VERSION, byte>(FW_VERSION.Revision));
        var pipeline =
            new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>, STMRevisionParser10,
                DateTime>(
                new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(struc.Header),
                default);
        var operation = new DeviceOperation<DateTime>(Device);
        var data = PrepareCommand.FromStruct(Device, struc);
        return operation.ExecuteAsync<DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
            STMRevisionParser10, DateTime>, CommandArguments>(data, pipeline, argument, cancellationToken);
    }

    /// <summary>
    /// Requests the descriptor name with a header-only frame; the reply body is read as a
    /// zero-terminated string.
    /// </summary>
    private ValueTask<Result<string>> GetDescriptorNameV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled<string>(cancellationToken);
        var header = new UIMP10Header<COMMAND_CODE_NRF>(OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.MAIN_CPU,
            COMMAND_CODE_NRF.GET_DESCR_NAME);
        var pipeline =
            new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>, ZeroTerminatedStringParser,
                string>(new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(
                    header), new ZeroTerminatedStringParser(false));
        var operation = new DeviceOperation<string>(Device);
        var data = PrepareCommand.FromStruct(Device, header);
        return
            operation
                .ExecuteAsync<DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
                        ZeroTerminatedStringParser,
                        string>, CommandArguments>(data, pipeline, argument,
                    cancellationToken);
    }
    
    /// <summary>
    /// Sends NRF_FULL_RESET to BLUETOOTH by default; the pipeline has only a header prepass and no
    /// parser, so success depends solely on the reply header.
    /// </summary>
    public ValueTask<Result> FullResetAsync(CommandArguments argument, CancellationToken cancellationToken)
    {
        // An already-cancelled token returns before the reset frame is built or sent.
        if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);
        var header = new UIMP10Header<COMMAND_CODE_NRF>(OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.BLUETOOTH,
            COMMAND_CODE_NRF.NRF_FULL_RESET);
        var pipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>>(
            new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(header));
        var operation = new DeviceOperation(Device);
        var data = PrepareCommand.FromStruct(Device, header);
        return operation.ExecuteAsync<DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>>,
            CommandArguments>(data, pipeline, argument,
            cancellationToken);
    }

    /// <summary>
    /// Requests the NRF firmware version with the Version selector payload under GET_FW_VERSION.
    /// </summary>
    private ValueTask<Result<FirmwareNumericVersion>> GetNRFVersionV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested) return Result.Cancelled<FirmwareNumericVersion>(cancellationToken);
        var struc = new CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_NRF>,
            SingleDataLittleEndian<FW_VERSION, byte>>(new UIMP10Header<COMMAND_CODE_NRF>(OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.BLUETOOTH,
            COMMAND_CODE_NRF.GET_FW_VERSION), new SingleDataLittleEndian<FW_VERSION, byte>(FW_VERSION.Version));
        // Unlike the other parsers here, NRFVersionParser10 is constructed with the selector byte
        // that was sent, taken from struc.Payload.Data.
        var pipeline =
            new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>, NRFVersionParser10, FirmwareNumericVersion>(
                new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(struc.Header),
                new NRFVersionParser10(struc.Payload.Data));
        var operation = new DeviceOperation<FirmwareNumericVersion>(Device);
        var data = PrepareCommand.FromStruct(Device, struc);
        return operation.ExecuteAsync<DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
            NRFVersionParser10, FirmwareNumericVersion>, CommandArguments>(data, pipeline, argument,
            cancellationToken);
    }

    /// <summary>
    /// Reads the NRF status with a header-only GET_NRF_STATUS frame addressed to BLUETOOTH by
    /// default.
    /// </summary>
    private ValueTask<Result<CMD_NRF_ID_MODE>> GetNRFStateV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled<CMD_NRF_ID_MODE>(cancellationToken);
        var header = new UIMP10Header<COMMAND_CODE_NRF>(OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.BLUETOOTH,
            COMMAND_CODE_NRF.GET_NRF_STATUS);
        // ByteMappedParser maps the reply into a CMD_NRF_ID_MODE value and is passed as default,
        // so no per-call configuration is given.
        var pipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>, 
            ByteMappedParser<CMD_NRF_ID_MODE>, CMD_NRF_ID_MODE>(
            new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(header), default);
        var operation = new DeviceOperation<CMD_NRF_ID_MODE>(Device);
        var data = PrepareCommand.FromStruct(Device, header);
        return operation.ExecuteAsync<DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>, 
                ByteMappedParser<CMD_NRF_ID_MODE>, CMD_NRF_ID_MODE>, CommandArguments>(data, pipeline, 
                argument
                , cancellationToken);
    }
}
