// Stand-in for the car-security device's secure DFU bootloader (Nordic secure DFU over BLE), behind the
// BLE front (BleFront.cs). Control point requests (written, answered by a notification 60 <op> <result>
// [data], result 01 success): 06 <type> select (max size, offset, CRC-32 u32 each), 02 <n u16> receipt
// notifications (none are sent), 01 <type> <size u32> create, 03 checksum (offset, CRC-32), 04 execute.
// Type 1 is the command object (the init packet), type 2 a data object (the firmware); object data comes
// as write commands on the packet characteristic. The firmware's offset and CRC-32 (IEEE) run over all of
// it; creating a data object drops what followed the last executed one. Executed objects land in the
// device's DfuStore.
namespace StandIns.Device;

public sealed partial class BleFront
{
    private const byte Success = 0x01, OpCodeNotSupported = 0x02, InvalidParameter = 0x03;
    private const uint CommandObjectSize = 256, DataObjectSize = 4096;

    private readonly List<byte> initPacket = [], firmware = [];
    private int executedFirmware;
    /// <summary>The object type packets go to: 1 command, 2 data.</summary>
    private byte currentObject;

    private void ResetDfu()
    {
        initPacket.Clear();
        firmware.Clear();
        executedFirmware = 0;
        currentObject = 0;
        Device.Dfu.InitPacket = [];
        Device.Dfu.Firmware = [];
        Device.Dfu.CommandObjectsCreated = 0;
    }

    private void ControlPoint(byte[] request)
    {
        var result = Success;
        byte[] data = [];
        switch (request)
        {
            case [0x06, 1 or 2]:
                currentObject = request[1];
                data = [.. U32(currentObject == 1 ? CommandObjectSize : DataObjectSize), .. U32((uint)Current.Count), .. U32(Crc32(Current))];
                break;
            case [0x02, _, _]:
                break;
            case [0x01, 1 or 2, _, _, _, _]:
                var size = BitConverter.ToInt32(request, 2);
                if (size <= 0 || size > (request[1] == 1 ? CommandObjectSize : DataObjectSize))
                {
                    result = InvalidParameter;
                    break;
                }

                currentObject = request[1];
                if (currentObject == 1)
                {
                    initPacket.Clear();
                    Device.Dfu.CommandObjectsCreated++;
                }
                else firmware.RemoveRange(executedFirmware, firmware.Count - executedFirmware);
                break;
            case [0x03] when currentObject != 0:
                data = [.. U32((uint)Current.Count), .. U32(Crc32(Current) ^ (Device.Dfu.WrongChecksum ? 0xFFFFFFFF : 0))];
                break;
            case [0x04] when currentObject == 1:
                Device.Dfu.InitPacket = [.. initPacket];
                break;
            case [0x04] when currentObject == 2:
                executedFirmware = firmware.Count;
                Device.Dfu.Firmware = [.. firmware];
                break;
            default:
                result = OpCodeNotSupported;
                break;
        }

        Notify(bootloader, controlPoint, [0x60, request.FirstOrDefault(), result, .. data]);
    }

    private void Packet(byte[] data)
    {
        if (currentObject != 0) Current.AddRange(data);
    }

    private List<byte> Current => currentObject == 1 ? initPacket : firmware;

    /// <summary>CRC-32 (IEEE 802.3, reflected polynomial EDB88320); 0 for no data.</summary>
    private static uint Crc32(List<byte> data)
    {
        var crc = 0xFFFFFFFFu;
        foreach (var b in data)
        {
            crc ^= b;
            for (var bit = 0; bit < 8; bit++)
                crc = (crc & 1) != 0 ? crc >> 1 ^ 0xEDB88320 : crc >> 1;
        }

        return ~crc;
    }
}
