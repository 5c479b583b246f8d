/*
 * Parses a v1 set-parameter reply for whichever client code the caller passes to the constructor.
 * The checks run in order: not empty, then CheckForDataLengthIgla(0), then the header. After that,
 * GetSetParamResponseParserV1 reads the fields from the raw array. ResetAlarmButtonResponseV1
 * reuses this parser with CLIENT_TSTM.
 */
using System;
using Author;
using HexLib;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public sealed class SetParamResponseV1 : IProtocolResponse<GetSetParamResult>
    {
        /// <summary>
        /// The expected sender in the header; it is fixed for the life of the instance.
        /// </summary>
        private readonly GlobalConf.CLIENT_CODE_TYPE client;
        public SetParamResponseV1(GlobalConf.CLIENT_CODE_TYPE client)
        {
            this.client = client;
        }
        
        public ProtocolResult<GetSetParamResult> FromByteArray(byte[] input)
        {
            var buffer = new ReadOnlySpan<byte>(input);
            // A null input array gives an empty span and is reported as ErrorEmptyInput.
            if (buffer.IsEmpty)
            {
                return ProtocolResult<GetSetParamResult>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput, buffer.MakeErrorDescriptionForEmptyMessage());
            }
            
            if (!buffer.CheckForDataLengthIgla(0))
            {
                return ProtocolResult<GetSetParamResult>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidMessageSize, buffer.MakeErrorForDataLengthIgla(0));
            }

            // The third argument is passed as true for this command only; the other v1 parsers
            // here call the two-argument form.
            if (!buffer.CheckValidIglaHeader(client, GlobalConf.COMMAND_CODE_TYPE.OLD_STM_SET_PARAM, true))
            {
                return ProtocolResult<GetSetParamResult>.InvalidResult(ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    buffer.MakeErrorDescriptionForIglaHeader(client,
                        GlobalConf.COMMAND_CODE_TYPE.OLD_STM_SET_PARAM));
            }

            // The parser takes the original array, not the span, so it reads the same bytes that
            // the checks above passed.
            var parser = new GetSetParamResponseParserV1(input);
            // This case is still returned as a valid result, but with a GetSetParamResult built
            // without arguments.
            if (parser.IsParamSecuredOrNotExist)
            {
                return ProtocolResult<GetSetParamResult>.ValidResult(ProtocolVersion.v1, new GetSetParamResult());
            }

            return ProtocolResult<GetSetParamResult>.ValidResult(ProtocolVersion.v1,
                new GetSetParamResult(parser.ParamId, parser.DataType, parser.AccessType, parser.Data));
        }
    }
}
