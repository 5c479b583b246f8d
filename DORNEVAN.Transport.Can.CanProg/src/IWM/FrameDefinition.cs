/*
 * Byte-coded frame roles: request, data and response, numbered one to three.
 */
namespace DORNEVAN.Transport.Can.CanProg.IWM;

internal enum FrameDefinition : byte
{
    Request = 1,
    Data = 2,
    Response = 3
}
