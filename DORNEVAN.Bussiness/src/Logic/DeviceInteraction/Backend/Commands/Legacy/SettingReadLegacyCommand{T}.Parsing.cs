using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.Legacy;

internal readonly partial struct SettingReadLegacyCommand<T>
{
    /// <summary>
    /// The same checks as the byte-array command; the value is read as T.
    /// </summary>
    private static Result<SettingReadResponse<T>> StateParsingResponse(SOURCE_CODE source, SettingReadRequest<T> request, DeviceData deviceResponse)
    {
        // An empty reply is rejected before any header or length check reads it.
        ReadOnlySpan<byte> receivedSpan = deviceResponse.AsReadOnlySpan();
        if (receivedSpan.IsEmpty)
            return new InvalidOperationException(receivedSpan.MakeErrorDescriptionForEmptyMessage());

        // The header must carry GET_PARAM_COMMAND and the client code of the request's
        // destination. A reply to another command or from another device fails here, and the
        // caller treats it as a failed attempt.
        if (!receivedSpan.CheckValidIglaHeaderGeneric(request.Destination.ToClientCode(), Command))
            return new InvalidOperationException(receivedSpan.MakeErrorDescriptionForIglaHeader(source, Command));

        if (!receivedSpan.CheckForDataLengthIgla(1))
            return new InvalidOperationException(receivedSpan.MakeErrorForDataLengthIgla(1));

        // The skip covers the Igla header plus the command id size, so the parser starts at the
        // parameter payload.
        var parser = new GetSetParamResponseParser(receivedSpan.SkipIglaHeader(AdditionalGenericIglaHeaderSize.Size_CMD_ID));
        // A secured or missing parameter is returned as NotSupportedException. The write commands
        // use InvalidOperationException for the same case.
        if (parser.IsParamSecuredOrNotExist)
            return new NotSupportedException("Parameter is secured or not exists on device");

        return new SettingReadResponse<T>
        {
            Access = parser.AccessType,
            Type = parser.DataType,
            Data = parser.GetDeserializedData<T>(),
        };
    }
}
