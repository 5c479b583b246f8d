/*
 * Walks a raw BLE advertising or scan-response buffer laid out as consecutive records, each made
 * of one length byte, one type byte and length-1 payload bytes. TryFind stops at the first record
 * whose type matches and returns it. Parse collects every record with a nonzero length, in buffer
 * order. Both walk the buffer with managed refs and copy each payload into a new array. A record
 * that claims more bytes than remain is cut down to the bytes that are left.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Transport.RF.Bluegiga;


/// <summary>
/// разбор рекламной информации устройства
/// </summary>
static class AdvertisingDataParser {
    /// <summary>
    /// Returns false with null in three cases: the buffer is under two bytes, the last length byte
    /// has no type byte after it, or no record has the requested type. Zero-length records are
    /// skipped by moving one byte ahead.
    /// </summary>
    public static bool TryFind(ReadOnlySpan<byte> rawData, AdvertisingDataType type, out AdvertisingData? advertisingData) {
        int size = rawData.Length;

        // Некорректный размер.
        if (size < 2) {
            advertisingData = null;
            return false;
        }

        ref byte pos = ref MemoryMarshal.GetReference(rawData);
        ref byte max = ref Unsafe.Add(ref pos, size);

        while (Unsafe.IsAddressLessThan(ref pos, ref max)) {
            var dataSize = pos;
            ref byte pos2 = ref Unsafe.Add(ref pos, 1);

            // Некорректная структура.
            if (!Unsafe.IsAddressLessThan(ref pos2, ref max)) {
                break;
            }

            // The length byte also counts the type byte, so a record of length 1 yields an empty
            // payload.
            if (type == Unsafe.As<byte, AdvertisingDataType>(ref pos2) && dataSize > 0) {
                ref byte ppMax = ref Unsafe.Add(ref pos, 2);
                ref byte ppPos = ref Unsafe.Add(ref ppMax, dataSize - 1);
                byte[] dataArray;

                // Проверям длинны.
                if (Unsafe.IsAddressLessThan(ref ppPos, ref max)) {
                    var span = MemoryMarshal.CreateReadOnlySpan(ref ppMax, dataSize - 1);

                    dataArray = span.ToArray();
                } else {
                    // ppPos is one past the record's end; once it reaches or passes max, delta is
                    // the overrun. For [05, 09, 41, 42], ppPos is 6, max is 4 and delta is 2, so
                    // 5-2-1 = 2 bytes are copied.
                    var delta = (int)Unsafe.ByteOffset(ref max, ref ppPos);
                    var span = MemoryMarshal.CreateReadOnlySpan(ref ppMax, dataSize - delta - 1);

                    dataArray = span.ToArray();
                }

                advertisingData = new AdvertisingData(type, dataArray);
                return true;
            }

            // Сдвигаем указатель.
            pos = ref Unsafe.Add(ref pos, dataSize + 1);
        }

        advertisingData = null;
        return false;
    }

    /// <summary>
    /// Uses the same walk as TryFind but keeps going after a match. A trailing length byte with no
    /// type byte ends the loop, and the records read so far are kept.
    /// </summary>
    public static List<AdvertisingData> Parse(byte[] rawData) {
        int size = rawData.Length;

        // Некорректный размер.
        if (size < 2) {
            return [];
        }

        List<AdvertisingData> result = [];
        ref byte pos = ref MemoryMarshal.GetArrayDataReference(rawData);
        ref byte max = ref Unsafe.Add(ref pos, size);

        while (Unsafe.IsAddressLessThan(ref pos, ref max)) {
            var dataSize = pos;
            ref byte pos2 = ref Unsafe.Add(ref pos, 1);

            // Некорректная структура.
            if (!Unsafe.IsAddressLessThan(ref pos2, ref max)) {
                break;
            }

            ref AdvertisingDataType pos3 = ref Unsafe.As<byte, AdvertisingDataType>(ref pos2);

            if (dataSize > 0) {
                ref byte ppMax = ref Unsafe.Add(ref pos, 2);
                ref byte ppPos = ref Unsafe.Add(ref ppMax, dataSize - 1);
                byte[] dataArray;

                // Проверям длинны.
                if (Unsafe.IsAddressLessThan(ref ppPos, ref max)) {
                    var span = MemoryMarshal.CreateReadOnlySpan(ref ppMax, dataSize - 1);

                    dataArray = span.ToArray();
                } else {
                    var delta = (int)Unsafe.ByteOffset(ref max, ref ppPos);
                    var span = MemoryMarshal.CreateReadOnlySpan(ref ppMax, dataSize - delta - 1);

                    dataArray = span.ToArray();
                }

                result.Add(new AdvertisingData(pos3, dataArray));
            }

            // Сдвигаем указатель.
            pos = ref Unsafe.Add(ref pos, dataSize + 1);
        }

        return result;
    }
}
