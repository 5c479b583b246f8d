/*
 * Builds a UIMP reset command that reboots a device into a mode chosen from the request. It passes
 * the command to DeviceOperation along with a deserialization pipeline that reads the reply
 * through STMResetParser20. The struct holds only the device and a flag that picks the FS variant
 * of application start.
 */
using System.Runtime.InteropServices;
using DORNEVAN.Bussiness.Domain;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Common;


namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.UIMP;


[StructLayout(LayoutKind.Auto)]
internal readonly struct RebootUIMPCommand : IProtocolCommandWithParameters<CommandArguments<RebootData>, SessionParameters>
{
    private readonly IglaDevice device;
    /// <summary>
    /// Picks between the two application-start boot states when application mode is requested; it
    /// has no effect on any other status.
    /// </summary>
    private readonly bool isFSDevice;

    public RebootUIMPCommand(IglaDevice device, bool isFSDevice)
    {
        this.device = device;
        this.isFSDevice = isFSDevice;
    }
    
    public ValueTask<Result> ExecuteAsync(CommandArguments<RebootData> request, SessionParameters parameters, CancellationToken cancellationToken)
    {
        // Cancellation is checked here only; after this point the token is handed on to
        // DeviceOperation.
        if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);
        
        // Any status other than the three listed falls through to the TO_NONE application start
        // state.
        BOOT_STATE bootState = request.Input.Status switch
        {
            RebootStatus.RequestBootloaderMode => BOOT_STATE.BOOT_MODE_BOOT_START_IMMEDIATE,
            RebootStatus.RequestApplicationMode => isFSDevice
                ? BOOT_STATE.BOOT_MODE_APPLICATION_START_IMMEDIATE_TO_FS_APP
                : BOOT_STATE.BOOT_MODE_APPLICATION_START_IMMEDIATE_TO_APP,

            RebootStatus.RebootSaveSession => BOOT_STATE.BOOT_MODE_BOOT_START_DORMANT,
            _ => BOOT_STATE.BOOT_MODE_APPLICATION_START_IMMEDIATE_TO_NONE
        };
        
        var requestInstance = new RunCommandV2<Author.GlobalConf.CMD_STM_ID, BOOT_STATE>(
            source: new Author.GlobalConf.SourcePart(parameters.Source.Source),
            destination: new Author.GlobalConf.DestinationPart(parameters.Destination.Dest),
            idGroup: Author.GlobalConf.CMD_GROUP_ID.CMD_GROUP_ID_STM,
            id: Author.GlobalConf.CMD_STM_ID.CMD_STM_ID_RESET,
            content: bootState
        );
        
        // The pre-pass is built from the header of this same request, so requestInstance must
        // exist before the pipeline is created.
        var deserializationPipeline = new DeserializationPipeline<UIMP20HeaderPrepass<Author.GlobalConf.CMD_STM_ID>, 
            STMResetParser20>(
            prePass: new UIMP20HeaderPrepass<Author.GlobalConf.CMD_STM_ID>(requestInstance.Header)
        );

        var deviceOperation = new DeviceOperation(device);
        
        var prepared = PrepareCommand.FromStruct(device, requestInstance);
        
        return deviceOperation.ExecuteAsync(prepared, deserializationPipeline, request, cancellationToken);
    }
}
