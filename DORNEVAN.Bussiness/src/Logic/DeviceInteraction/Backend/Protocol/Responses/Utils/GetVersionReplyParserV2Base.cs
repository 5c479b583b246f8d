/*
 * Shared validation for protocol v2 firmware-version replies. Parse runs its checks in a fixed
 * order: empty input, the payload length using the subclass's AdditionalHeaderLength, then the
 * IglaX header. The header must be a settings FW_VERSION parameter answer from the client mapped
 * from Target. At the first failure Parse returns an invalid v2 result with that check's own
 * status code. Only input that passes all three checks reaches ParseExact, which receives just the
 * payload after the header.
 */
using Author.GlobalConf;
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils
{
    using Requests.Utils;

    internal abstract class GetVersionReplyParserV2Base<TResult> where TResult : class
    {
        protected GetVersionReplyParserV2Base(FW_VERSION_TYPE target, ReadOnlyMemory<Byte> data)
        {
            this.Target = target;
            this.Data = data;
        }

        public ProtocolResult<GetVersionResult<TResult>> Parse()
        {
            ReadOnlySpan<Byte> message = this.Data.Span;

            if (message.IsEmpty)
            {
                return ProtocolResult<GetVersionResult<TResult>>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorEmptyInput,
                    message.MakeErrorDescriptionForEmptyMessage());
            }

            if (!message.CheckForDataLengthIglaX(this.AdditionalHeaderLength))
            {
                return ProtocolResult<GetVersionResult<TResult>>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidMessageSize,
                    message.MakeErrorForDataLengthIglaX(this.AdditionalHeaderLength));
            }

            // The expected client is derived from Target rather than fixed, so one header check
            // serves every target type a subclass passes to the constructor.
            var client = GetVersionDestinationSelector.ClientCodeTypeByTarget(this.Target);

            if (!message.CheckValidIglaXHeader(
                    client, 
                    COMMAND_CODE_TYPE.CMD_CODE_PARAM_ANSWER,
                    CMD_GROUP_ID.CMD_GROUP_ID_SETTINGS, 
                    PARAM_ID_TYPE.PARAM_ID_SETTINGS_FW_VERSION))
            {
                return ProtocolResult<GetVersionResult<TResult>>.InvalidResult(
                    ProtocolVersion.v2,
                    ProtocolStatusCode.ErrorInvalidHeader,
                    message.MakeErrorDescriptionForIglaXHeader(
                        client,
                        COMMAND_CODE_TYPE.CMD_CODE_PARAM_ANSWER,
                        CMD_GROUP_ID.CMD_GROUP_ID_SETTINGS,
                        PARAM_ID_TYPE.PARAM_ID_SETTINGS_FW_VERSION));
            }

            ReadOnlySpan<byte> userData = message.SkipIglaXHeader();

            return this.ParseExact(userData);
        }

        public FW_VERSION_TYPE Target { get; }
        /// <summary>
        /// Stored as ReadOnlyMemory because a class field cannot hold a ReadOnlySpan; Parse takes
        /// the span only while it runs.
        /// </summary>
        public ReadOnlyMemory<Byte> Data { get; }

        protected abstract ProtocolResult<GetVersionResult<TResult>> ParseExact(ReadOnlySpan<Byte> userData);
        /// <summary>
        /// Extra length each subclass supplies to the length check and to its error text.
        /// </summary>
        protected abstract Int32 AdditionalHeaderLength { get; }
    }

}
