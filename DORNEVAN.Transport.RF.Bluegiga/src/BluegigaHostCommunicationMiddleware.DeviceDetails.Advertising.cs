/*
 * Parses raw BLE advertising payloads into typed AdvertisingData records and derives a device name
 * and a DFU flag from them. Both parsers walk the buffer as length-type-data structures through
 * managed references, moving length+1 bytes each step. TryFind stops at the first structure of the
 * requested type, while Parse collects every non-empty structure. The extension methods then
 * search a parsed sequence and return None when nothing suitable is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal static class AdvertisingDataParser
{
	public static bool TryFind(ReadOnlySpan<byte> rawData, AdvertisingDataType type, out AdvertisingData? advertisingData)
	{
		int num = rawData.Length;
		// Fewer than two bytes cannot hold even one length and type pair.
		if (num < 2)
		{
			advertisingData = null;
			return false;
		}
		ref byte source = ref MemoryMarshal.GetReference(rawData);
		ref byte destination = ref Unsafe.Add(ref source, num);
		while (Unsafe.IsAddressLessThan(ref source, ref destination))
		{
			byte b = source;
			ref byte right = ref Unsafe.Add(ref source, 1);
			// A trailing length byte with no type byte after it ends the walk.
			if (!Unsafe.IsAddressLessThan(ref right, ref destination))
			{
				break;
			}
			// A zero length byte is an empty structure and never matches; the loop then moves on
			// by one byte.
			if (type == Unsafe.As<byte, AdvertisingDataType>(ref right) && b > 0)
			{
				ref byte startAddress = ref Unsafe.Add(ref source, 2);
				// The length byte counts the type byte too, so the data is b-1 bytes and right2
				// points just past its last byte.
				ref byte right2 = ref Unsafe.Add(ref startAddress, b - 1);
				byte[] data;
				if (Unsafe.IsAddressLessThan(ref right2, ref destination))
				{
					ReadOnlySpan<byte> readOnlySpan = MemoryMarshal.CreateReadOnlySpan(ref startAddress, b - 1);
					data = readOnlySpan.ToArray();
				}
				else
				{
					// The declared length runs past the end, so the overrun (right2 minus
					// destination) is removed; for the bytes 04 09 41 42, right2 is one past the
					// end and only 41 42 are copied.
					int num2 = (int)Unsafe.ByteOffset(ref destination, ref right2);
					data = MemoryMarshal.CreateReadOnlySpan(ref startAddress, b - num2 - 1).ToArray();
				}
				advertisingData = new AdvertisingData(type, data);
				return true;
			}
			// Step over the length byte and b more bytes to the next structure; a step past the
			// end stops the loop.
			source = ref Unsafe.Add(ref source, b + 1);
		}
		advertisingData = null;
		return false;
	}

	public static List<AdvertisingData> Parse(byte[] rawData)
	{
		int num = rawData.Length;
		if (num < 2)
		{
			return new List<AdvertisingData>();
		}
		List<AdvertisingData> list = new List<AdvertisingData>();
		ref byte source = ref MemoryMarshal.GetArrayDataReference(rawData);
		ref byte destination = ref Unsafe.Add(ref source, num);
		while (Unsafe.IsAddressLessThan(ref source, ref destination))
		{
			byte b = source;
			ref byte right = ref Unsafe.Add(ref source, 1);
			if (!Unsafe.IsAddressLessThan(ref right, ref destination))
			{
				break;
			}
			// The type byte is read in place as an AdvertisingDataType rather than copied.
			ref AdvertisingDataType reference = ref Unsafe.As<byte, AdvertisingDataType>(ref right);
			if (b > 0)
			{
				ref byte reference2 = ref Unsafe.Add(ref source, 2);
				ref byte right2 = ref Unsafe.Add(ref reference2, b - 1);
				// Same clamping as TryFind: a structure cut short by the buffer end keeps only the
				// bytes actually present.
				byte[] data = ((!Unsafe.IsAddressLessThan(ref right2, ref destination)) ? MemoryMarshal.CreateReadOnlySpan(ref reference2, b - (int)Unsafe.ByteOffset(ref destination, ref right2) - 1).ToArray() : MemoryMarshal.CreateReadOnlySpan(ref reference2, b - 1).ToArray());
				list.Add(new AdvertisingData(reference, data));
			}
			source = ref Unsafe.Add(ref source, b + 1);
		}
		return list;
	}
}
internal static class RFAdvertisingInfoExtensions
{
	public static OptionalValue<string> GetAdvertisingName(this IEnumerable<AdvertisingData> self)
	{
		// Only the first CompleteLocalName entry is used, and a blank or whitespace name counts as
		// absent.
		AdvertisingData advertisingData = self.FirstOrDefault((AdvertisingData adv) => adv.Type == AdvertisingDataType.CompleteLocalName);
		if (advertisingData == null)
		{
			return OptionalValue.None<string>();
		}
		string text = advertisingData.ToAsciiString();
		if (string.IsNullOrWhiteSpace(text))
		{
			return OptionalValue.None<string>();
		}
		return OptionalValue.Some(text);
	}

	public static OptionalValue<bool> GetDFUService(this IEnumerable<AdvertisingData> self)
	{
		// Matches when any complete or incomplete 16-bit service UUID list passes
		// ServiceUuid.AcceptableService; without one the result is None, never false.
		AdvertisingData advertisingData = self.Where((AdvertisingData adv) => adv.Type is AdvertisingDataType.Incomplete16BitServiceUuids or AdvertisingDataType.Complete16BitServiceUuids).Where((AdvertisingData adv) => ServiceUuid.AcceptableService(adv.Data)).FirstOrDefault();
		if (advertisingData == null)
		{
			return OptionalValue.None<bool>();
		}
		return OptionalValue.Some(true);
	}
}
