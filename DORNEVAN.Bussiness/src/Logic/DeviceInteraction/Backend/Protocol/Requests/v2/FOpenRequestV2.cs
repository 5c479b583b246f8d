/*
 * Opens a file on the STM node's file system. The payload is the file name and a C-style mode
 * string, each ending in a zero byte and sent back to back.
 */
using System;
using System.Linq;
using System.Text;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Details;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class FOpenRequestV2 : AbstractRunCommandRequestV2<FOpenResponseV2, CMD_FS_ID_OPEN_TYPE, CMD_FS_ID>
{
    private readonly string fileName;
    private readonly FOpenMode mode;

    public FOpenRequestV2(string fileName, FOpenMode mode) : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_FS, CMD_FS_ID.CMD_FS_ID_OPEN)
    {
        this.fileName = fileName;
        this.mode = mode;
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        var fileNameBytes = Encoding.Default.GetBytes(fileName + '\0');

        // Only the two binary modes map to strings; any other FOpenMode value throws
        // InvalidOperationException while the payload is being built.
        var modeStr = mode switch
        {
            FOpenMode.WriteBinary => "wb",
            FOpenMode.ReadBinary => "rb",
            _ => throw new InvalidOperationException()
        };

        var modeStrBytes = Encoding.Default.GetBytes(modeStr + '\0');

        // For "a.bin" opened with ReadBinary, the bytes are a, ., b, i, n, 0, r, b, 0.
        var resultingBytes = fileNameBytes.Concat(modeStrBytes).ToArray();

        commandByteArrayBuilder.AddRawBytes(resultingBytes);
    }
}
