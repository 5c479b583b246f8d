/*
 * File open modes and system info status codes, explicitly numbered.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

public enum FOpenMode
{
    WriteBinary = 0,
    ReadBinary = 1
}

public enum SystemInfoStatus
{
    Application = 0x00,
    Bootloader = 0x01,
}
