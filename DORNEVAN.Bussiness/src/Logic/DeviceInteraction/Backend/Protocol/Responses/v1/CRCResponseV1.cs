/*
 * Parses a seven-byte CRC reply for either the check-CRC or the write-CRC command, which the
 * subclass picks through the protected constructor. After checking the length and the header
 * against that command, it reads two 16-bit values: the CRC written on the device and the one it
 * calculated. Both go into a CRCResult for the caller to compare.
 */
using System;
using Author.GlobalConf;
using HexLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class CRCResponseV1 : IProtocolResponse<CRCResult>
    {
        private const byte MessageSize = 7;
        private const byte WrittenCRCIndex = 3;
        private const byte CalculatedCRCIndex = 5;

        /// <summary>
        /// The command the reply header must carry, fixed by the subclass at construction.
        /// </summary>
        private readonly COMMAND_CODE_TYPE crcCheckCommand;
        
        protected CRCResponseV1(COMMAND_CODE_TYPE crcCheckCommand)
        {
            this.crcCheckCommand = crcCheckCommand;
        }

        public ProtocolResult<CRCResult> FromByteArray(byte[] input)
        {
            // The command is checked when parsing, not in the constructor. A subclass passing any
            // other command builds fine but throws ArgumentException on its first FromByteArray
            // call.
            if (this.crcCheckCommand != COMMAND_CODE_TYPE.CMD_CODE_CHECKCRC && this.crcCheckCommand != COMMAND_CODE_TYPE.CMD_CODE_WRITECRC)
            {
                throw new ArgumentException("Invalid command type for CRC check; only CMD_CODE_CHECKCRC or CMD_CODE_WRITECRC allowed");
            }

            var span = new ReadOnlySpan<byte>(input);
            if (span.IsEmpty)
            {
                return
                    ProtocolResult<CRCResult>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorEmptyInput,
                        span.MakeErrorDescriptionForEmptyMessage());
            }

            // The length must be exact, so a reply of six or eight bytes is rejected.
            if (span.Length != MessageSize)
            {
                return
                    ProtocolResult<CRCResult>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidMessageSize,
                        span.MakeErrorDescriptionForInvalidMessageLength(MessageSize));
            }

            if (!span.CheckValidIglaHeader(CLIENT_CODE_TYPE.CLIENT_CODE_NRF, this.crcCheckCommand, false))
            {
                return
                    ProtocolResult<CRCResult>.InvalidResult(
                        ProtocolVersion.v1,
                        ProtocolStatusCode.ErrorInvalidHeader,
                        span.MakeErrorDescriptionForIglaHeader(
                            CLIENT_CODE_TYPE.CLIENT_CODE_NRF,
                            this.crcCheckCommand,
                            false));
            }
            
            // Bytes 3-4 hold the written CRC and bytes 5-6 the calculated one; the exact
            // seven-byte check above keeps both pairs inside the array.
            var crcWritten = BinUtils.UInt16FromByteArray(input, WrittenCRCIndex);
            var crcCalculated = BinUtils.UInt16FromByteArray(input, CalculatedCRCIndex);
            // The constructor takes the calculated value first, then the written one.
            var result = new CRCResult(crcCalculated, crcWritten);

            return ProtocolResult<CRCResult>.ValidResult(ProtocolVersion.v1, result);
        }
    }
}
