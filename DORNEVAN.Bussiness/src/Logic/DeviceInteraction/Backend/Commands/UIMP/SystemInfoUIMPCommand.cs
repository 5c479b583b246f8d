/*
 * Requests system information from the device. A GetStatusV2 command in the STMCOMMAND group with
 * GET_SYSTEM_INFO is addressed from the session's source to its destination.
 * DeviceOperation<SystemInfoStatus> runs it with a pipeline whose UIMP20 prepass gets the sent
 * header and whose SystemInfoParser20 yields a SystemInfoStatus.
 */
using System.Runtime.InteropServices;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.UIMP;

[StructLayout(LayoutKind.Auto)]
internal readonly struct SystemInfoUIMPCommand(IglaDevice device) : IProtocolCommandWithParameters<CommandArguments, SessionParameters, SystemInfoStatus>
{
    private readonly IglaDevice device = device;

    public ValueTask<Result<SystemInfoStatus>> ExecuteAsync(CommandArguments request, SessionParameters parameters, CancellationToken cancellationToken)
    {
        // A token that is already cancelled yields a cancelled typed result before the command is
        // prepared.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<SystemInfoStatus>(cancellationToken);
        }

        // The request carries no input; only the session addresses and the fixed ids shape the
        // command.
        var cmd = new GetStatusV2<CMD_STM_ID>(new SourcePart(parameters.Source.Source), new DestinationPart(parameters.Destination.Dest), CMD_GROUP_ID.STMCOMMAND, CMD_STM_ID.GET_SYSTEM_INFO);
        var deserialization = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_STM_ID>, SystemInfoParser20, SystemInfoStatus>(new UIMP20HeaderPrepass<CMD_STM_ID>(cmd.Header), default);
        var operation = new DeviceOperation<SystemInfoStatus>(device);
        var pCmd = PrepareCommand.FromStruct(device, cmd);

        return operation.ExecuteAsync(pCmd, deserialization, request, cancellationToken);
    }
}
