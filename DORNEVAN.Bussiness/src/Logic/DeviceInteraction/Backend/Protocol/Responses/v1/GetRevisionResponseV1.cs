/*
 * Reads a firmware build date through a config-get reply. The expected client code is picked from
 * the firmware type given to the constructor and the header is checked against it.
 * GetSetParamResponseParserV1 then extracts the parameter data, which STMFirmwareDateVersion
 * decodes into a date. Every valid result echoes the firmware type, and DateTime.MinValue is
 * returned when the date is secured, absent or cannot be decoded.
 */
using System;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.Utils;
using Author.GlobalConf;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class GetRevisionResponseV1 : IProtocolResponse<GetVersionResult<DateTime>>
    {
        private readonly FW_VERSION_TYPE type;

        public GetRevisionResponseV1(FW_VERSION_TYPE type)
        {
            this.type = type;
        }
        
        public ProtocolResult<GetVersionResult<DateTime>> FromByteArray(byte[] input)
        {
            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<GetVersionResult<DateTime>>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            // Derived from the firmware type, so one class checks replies from whichever client
            // that type maps to.
            var clientCode = GetVersionDestinationSelector.ClientCodeTypeByTarget(type);

            if (!span.CheckValidIglaHeader(
                clientCode,
                COMMAND_CODE_TYPE.CMD_CODE_CONFIGGET,
                true))
            {
                return
                    ProtocolResult<GetVersionResult<DateTime>>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            clientCode,
                            COMMAND_CODE_TYPE.CMD_CODE_CONFIGGET,
                            false));
            }

            
            var parser = new GetSetParamResponseParserV1(input);
            if (parser.IsParamSecuredOrNotExist)
            {
                // A secured or missing parameter is still a valid result; callers recognise it by
                // the MinValue date.
                return ProtocolResult<GetVersionResult<DateTime>>.ValidResult(ProtocolVersion.v1, new GetVersionResult<DateTime>(type, DateTime.MinValue));
            }
            // Decoding starts at offset 0 of the parameter data; a null result from the decoder
            // falls back to MinValue below.
            var result = STMFirmwareDateVersion.FromHexData(parser.Data, 0);
            return
                ProtocolResult<GetVersionResult<DateTime>>.ValidResult(
                    ProtocolVersion.v1,
                    new GetVersionResult<DateTime>(type, result?.Date ?? DateTime.MinValue));
        }
    }
}
