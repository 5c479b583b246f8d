/*
 * Sends a caller-chosen event id as a two-byte key plus a byte 1 to a caller-chosen node, using
 * the upload-info command.
 */
using System;
using System.Linq;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

class GenericSetEventRequestV1 
    : AbstractRequestV1<GenericSetEventResponseV1, bool>
{
    private readonly EVENT_ID_TYPE eventId;

    public GenericSetEventRequestV1(SERVER_CODE_TYPE server, EVENT_ID_TYPE eventId) 
        : base(server, COMMAND_CODE_TYPE.COMMAND_UPLOAD_INFO)
    {
        this.eventId = eventId;
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // On a little-endian host, reversing makes the key big-endian: a value of 0x0102 goes out
        // as 01 02 instead of 02 01.
        var paramKey = BitConverter.GetBytes((ushort) eventId).Reverse().ToArray();

        commandByteArrayBuilder
            .AddRawBytes(paramKey)
            .AddSingleRawByte(1);
    }
}
