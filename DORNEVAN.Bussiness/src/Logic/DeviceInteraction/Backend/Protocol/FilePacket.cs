/*
 * Pairs an encoded device frame, ready to send, with an int size; DownloadFileAsync sends its Data
 * unchanged.
 */
using System.Runtime.InteropServices;
using DORNEVAN.Transport;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

[StructLayout(LayoutKind.Auto)]
internal readonly struct FilePacket
{
    public readonly DeviceData Data;
    public readonly int Size;

    public FilePacket(DeviceData data, int size)
    {
        Data = data;
        Size = size;
    }
}
