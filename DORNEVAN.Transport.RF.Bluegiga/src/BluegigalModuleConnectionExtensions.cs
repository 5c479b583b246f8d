/*
 * Extension overloads for BluegigaModuleConnection that unpack a (From, To) handle tuple into the
 * connection's own range-based send methods. They also add a shortcut that reads primary service
 * groups across the whole attribute range.
 */
using DORNEVAN.Common;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal static class BluegigalModuleConnectionExtensions
{
    public static Task<Result> SendClientReadByGroupTypeAsync(
        this BluegigaModuleConnection self,
        byte connection,
        (ushort From, ushort To) handles,
        ReadOnlySpan<byte> uuid,
        CancellationToken ct = default)
        => self.SendClientReadByGroupTypeAsync(connection, handles.From, handles.To, uuid, ct);

    public static Task<Result> SendFindCharacteristicsCommandAsync(
        this BluegigaModuleConnection self,
        byte connection,
        (ushort From, ushort To) handles,
        CancellationToken ct)
        => self.SendFindCharacteristicsCommandAsync(connection, handles.From, handles.To, ct);

    public static unsafe Task<Result> SendClientReadPrimaryGroupAsync(this BluegigaModuleConnection self, byte connection, CancellationToken ct)
    {
        // Bytes 0x00, 0x28 are the 16-bit UUID 0x2800 in little-endian order, which is the GATT
        // primary service declaration type.
        byte* uuid = stackalloc byte[2];

        uuid[0] = 0;
        uuid[1] = 0x28;

        // Handles 1 through 0xFFFF cover the whole attribute table, because handle 0 is not a
        // valid attribute handle.
        return self.SendClientReadByGroupTypeAsync(connection, 1, 0xFFFF, new ReadOnlySpan<byte>(uuid, 2), ct);
    }
}
