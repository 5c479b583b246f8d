/*
 * Finds characters in UTF-16 spans and trims leading and trailing spaces and tabs, picking at run
 * time the widest vector instruction set the processor reports: AVX2, then SSE2, then ARM64
 * AdvSimd, then a plain loop. Each public entry point checks for an empty span and then dispatches
 * to one of four variants, and every variant returns the same index the scalar loop would. Vector
 * variants walk fixed blocks of 8 or 16 chars and hand any tail shorter than a block to a scalar
 * "From" helper that resumes at the block boundary. x86 variants turn a compare result into a byte
 * mask and reduce it to one bit per char with ExtractEvenBits. ARM variants only test whether a
 * block has a hit and then rescan that block char by char. TrimAsciiSpaces calls
 * TrimStartAsciiSpaces and then TrimEndAsciiSpaces, passing the start so the backward scan never
 * crosses it.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Intrinsics;
using System.Runtime.Intrinsics.Arm;
using System.Runtime.Intrinsics.X86;

namespace DORNEVAN.Common.IO.Internals;

internal static class SimdHelpers
{
	private const int Vector128CharCount = 8;  // 128 bits / 16 bits per char
	private const int Vector256CharCount = 16; // 256 bits / 16 bits per char

	/// <summary>
	/// Find the index of a character in a span using hardware acceleration.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static int IndexOfChar(ReadOnlySpan<char> span, char target)
	{
		// Returning early also keeps MemoryMarshal.GetReference from being read on an empty span
		// in the variants below.
		if (span.IsEmpty)
			return -1;

		// Order matters: AVX2 hardware also reports SSE2, so the wider path must be tested first
		// to be chosen.
		if (Avx2.IsSupported)
			return IndexOfCharAvx2(span, target);

		if (Sse2.IsSupported)
			return IndexOfCharSse2(span, target);

		if (AdvSimd.Arm64.IsSupported)
			return IndexOfCharAdvSimd(span, target);

		return IndexOfCharScalar(span, target);
	}

	/// <summary>
	/// Find the index of any of the specified characters using hardware acceleration.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static int IndexOfAnyChar(ReadOnlySpan<char> span, char c0, char c1, char c2 = '\0', char c3 = '\0')
	{
		// c2 and c3 default to '\0', which every variant treats as "not used", so '\0' can only be
		// searched for through c0 or c1.
		if (span.IsEmpty)
			return -1;

		if (Avx2.IsSupported)
			return IndexOfAnyCharAvx2(span, c0, c1, c2, c3);

		if (Sse2.IsSupported)
			return IndexOfAnyCharSse2(span, c0, c1, c2, c3);

		if (AdvSimd.Arm64.IsSupported)
			return IndexOfAnyCharAdvSimd(span, c0, c1, c2, c3);

		return IndexOfAnyCharScalar(span, c0, c1, c2, c3);
	}

	/// <summary>
	/// Trim leading and trailing ASCII whitespace (space and tab) from a span.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static ReadOnlySpan<char> TrimAsciiSpaces(ReadOnlySpan<char> s)
	{
		// Example: "\t ab  " gives start 2 and end 4, so the result is "ab".
		if (s.IsEmpty)
			return s;

		int start = TrimStartAsciiSpaces(s);

		// An all-blank input returns Empty here, so TrimEndAsciiSpaces is only reached when
		// s[start] is not blank, and its result is then at least start + 1.
		if (start == s.Length)
			return ReadOnlySpan<char>.Empty;

		int end = TrimEndAsciiSpaces(s, start);

		// end is exclusive, so end - start is the kept length.
		return s.Slice(start, end - start);
	}

	/// <summary>
	/// Find first non-whitespace character index.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static int TrimStartAsciiSpaces(ReadOnlySpan<char> s)
	{
		// Returns s.Length when every char is a space or tab, or 0 for an empty span.
		if (s.IsEmpty)
			return 0;

		if (Avx2.IsSupported)
			return TrimStartAsciiSpacesAvx2(s);

		if (Sse2.IsSupported)
			return TrimStartAsciiSpacesSse2(s);

		if (AdvSimd.Arm64.IsSupported)
			return TrimStartAsciiSpacesAdvSimd(s);

		return TrimStartAsciiSpacesScalar(s);
	}

	/// <summary>
	/// Find last non-whitespace character index (exclusive).
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int TrimEndAsciiSpaces(ReadOnlySpan<char> s, int start)
	{
		// Returns an exclusive end that is never below start; callers must pass 0 <= start <=
		// s.Length.
		if (Avx2.IsSupported)
			return TrimEndAsciiSpacesAvx2(s, start);

		if (Sse2.IsSupported)
			return TrimEndAsciiSpacesSse2(s, start);

		if (AdvSimd.Arm64.IsSupported)
			return TrimEndAsciiSpacesAdvSimd(s, start);

		return TrimEndAsciiSpacesScalar(s, start);
	}

	#region Scalar Fallback Methods

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int IndexOfCharScalar(ReadOnlySpan<char> span, char target)
	{
		// Indexing through a ref with Unsafe.Add skips the span's bounds checks, so i must stay
		// below length.
		ref char searchSpace = ref MemoryMarshal.GetReference(span);
		nint length = span.Length;

		for (nint i = 0; i < length; i++)
		{
			if (Unsafe.Add(ref searchSpace, i) == target)
				return (int)i;
		}

		return -1;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int IndexOfAnyCharScalar(ReadOnlySpan<char> span, char c0, char c1, char c2, char c3)
	{
		ref char searchSpace = ref MemoryMarshal.GetReference(span);
		nint length = span.Length;
		// A '\0' in c2 or c3 switches that slot off rather than matching NUL chars.
		bool useC2 = c2 != '\0', useC3 = c3 != '\0';

		for (nint i = 0; i < length; i++)
		{
			char ch = Unsafe.Add(ref searchSpace, i);
			if (ch == c0 || ch == c1 ||
				(useC2 && ch == c2) || (useC3 && ch == c3))
				return (int)i;
		}

		return -1;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int TrimStartAsciiSpacesScalar(ReadOnlySpan<char> s)
	{
		ref char searchSpace = ref MemoryMarshal.GetReference(s);
		nint length = s.Length;

		for (nint i = 0; i < length; i++)
		{
			char ch = Unsafe.Add(ref searchSpace, i);
			if (ch != ' ' && ch != '\t')
				return (int)i;
		}

		// All chars are blank, so the first non-blank index is one past the end.
		return s.Length;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int TrimEndAsciiSpacesScalar(ReadOnlySpan<char> s, int start)
	{
		ref char searchSpace = ref MemoryMarshal.GetReference(s);

		// Walks backward and stops before start, so an index in [start, Length) is always
		// returned, or start itself if that whole range is blank.
		for (nint i = (nint)s.Length - 1; i >= start; i--)
		{
			char ch = Unsafe.Add(ref searchSpace, i);
			if (ch != ' ' && ch != '\t')
				return (int)(i + 1);
		}

		return start;
	}

    #endregion

    #region SSE2 Implementations

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int IndexOfCharSse2(ReadOnlySpan<char> span, char target)
	{
		// The span is viewed as bytes, so each char offset below is scaled by sizeof(char) to give
		// a byte offset.
		ref byte searchSpace = ref Unsafe.As<char, byte>(ref MemoryMarshal.GetReference(span));
		int length = span.Length;
		int i = 0;

		// Every one of the 8 short lanes holds the target, so one compare tests 8 chars at once.
		Vector128<short> targetVector = Vector128.Create((short)target);

		// Process 8 characters at a time
		while (i + Vector128CharCount <= length)
		{
			Vector128<short> data = Unsafe.ReadUnaligned<Vector128<short>>(
				ref Unsafe.Add(ref searchSpace, i * sizeof(char)));

			Vector128<short> cmp = Sse2.CompareEqual(data, targetVector);
			// MoveMask takes the top bit of each of the 16 bytes; a matching char sets two
			// adjacent bits, as in 0x0030 for a hit at char 2.
			int mask = Sse2.MoveMask(cmp.AsByte());

			if (mask != 0)
			{
				// Since we're comparing short vectors, every 2 bits in mask represent one character
				int charIndex = BitOperations.TrailingZeroCount((uint)ExtractEvenBits(mask));
				return i + charIndex;
			}

			i += Vector128CharCount;
		}

		// Handle remainder with scalar
		return IndexOfCharScalarFrom(span, target, i);
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int IndexOfAnyCharSse2(ReadOnlySpan<char> span, char c0, char c1, char c2, char c3)
	{
		ref byte searchSpace = ref Unsafe.As<char, byte>(ref MemoryMarshal.GetReference(span));
		int length = span.Length;
		int i = 0;

		Vector128<short> v0 = Vector128.Create((short)c0);
		Vector128<short> v1 = Vector128.Create((short)c1);
		// An unused slot gets a zero vector, but it is never compared because useC2 and useC3 gate
		// the ORs below.
		Vector128<short> v2 = (c2 != '\0') ? Vector128.Create((short)c2) : Vector128<short>.Zero;
		Vector128<short> v3 = (c3 != '\0') ? Vector128.Create((short)c3) : Vector128<short>.Zero;
		bool useC2 = c2 != '\0', useC3 = c3 != '\0';

		while (i + Vector128CharCount <= length)
		{
			Vector128<short> data = Unsafe.ReadUnaligned<Vector128<short>>(
				ref Unsafe.Add(ref searchSpace, i * sizeof(char)));

			Vector128<short> cmp0 = Sse2.CompareEqual(data, v0);
			Vector128<short> cmp1 = Sse2.CompareEqual(data, v1);
			Vector128<short> combined = Sse2.Or(cmp0, cmp1);

			if (useC2)
				combined = Sse2.Or(combined, Sse2.CompareEqual(data, v2));
			if (useC3)
				combined = Sse2.Or(combined, Sse2.CompareEqual(data, v3));

			// A bit pair is set for each char that equals any active target, so the lowest pair
			// gives the earliest match of any of them.
			int mask = Sse2.MoveMask(combined.AsByte());

			if (mask != 0)
			{
				int charIndex = BitOperations.TrailingZeroCount((uint)ExtractEvenBits(mask));
				return i + charIndex;
			}

			i += Vector128CharCount;
		}

		// Resumes at i with the same active targets, so the result is an index into the whole
		// span.
		return IndexOfAnyCharScalarFrom(span, c0, c1, c2, c3, i);
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int TrimStartAsciiSpacesSse2(ReadOnlySpan<char> s)
	{
		// Scans blocks of 8 chars from the front; a block that is all spaces and tabs is skipped
		// whole.
		ref byte searchSpace = ref Unsafe.As<char, byte>(ref MemoryMarshal.GetReference(s));
		int length = s.Length;
		int i = 0;

		Vector128<short> spaceVector = Vector128.Create((short)' ');
		Vector128<short> tabVector = Vector128.Create((short)'\t');

		while (i + Vector128CharCount <= length)
		{
			Vector128<short> data = Unsafe.ReadUnaligned<Vector128<short>>(
				ref Unsafe.Add(ref searchSpace, i * sizeof(char)));

			Vector128<short> cmp1 = Sse2.CompareEqual(data, spaceVector);
			Vector128<short> cmp2 = Sse2.CompareEqual(data, tabVector);
			Vector128<short> spaces = Sse2.Or(cmp1, cmp2);
			int mask = Sse2.MoveMask(spaces.AsByte());

			// If not all 8 characters are spaces
			int nonSpaceMask = ExtractEvenBits(mask);
			// After ExtractEvenBits, bit k is set when char k of the block is a space or tab, so
			// 0xFF means the whole block is blank.
			if (nonSpaceMask != 0xFF) // All 8 bits (represents 8 chars) are set
			{
				// Example: the first two chars are blank, giving 0x03; inverting within 8 bits
				// gives 0xFC, whose trailing zero count 2 is the first non-blank char.
				int firstNonSpace = BitOperations.TrailingZeroCount((uint)~nonSpaceMask & 0xFF);
				return i + firstNonSpace;
			}

			i += Vector128CharCount;
		}

		return TrimStartAsciiSpacesScalarFrom(s, i);
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int TrimEndAsciiSpacesSse2(ReadOnlySpan<char> s, int start)
	{
		ref byte searchSpace = ref Unsafe.As<char, byte>(ref MemoryMarshal.GetReference(s));
		// Starts at the last full block; if the span is shorter than 8 chars, i is negative and
		// the vector loop is skipped.
		int i = s.Length - Vector128CharCount;

		Vector128<short> spaceVector = Vector128.Create((short)' ');
		Vector128<short> tabVector = Vector128.Create((short)'\t');

		// Only blocks starting at or after start are loaded, so the scan never reads the blank
		// prefix already found.
		while (i >= start)
		{
			Vector128<short> data = Unsafe.ReadUnaligned<Vector128<short>>(
				ref Unsafe.Add(ref searchSpace, i * sizeof(char)));

			Vector128<short> cmp1 = Sse2.CompareEqual(data, spaceVector);
			Vector128<short> cmp2 = Sse2.CompareEqual(data, tabVector);
			Vector128<short> spaces = Sse2.Or(cmp1, cmp2);
			int mask = Sse2.MoveMask(spaces.AsByte());

			int nonSpaceMask = ExtractEvenBits(mask);
			if (nonSpaceMask != 0xFF)
			{
				// Example: chars 6 and 7 are blank, giving 0xC0; inverted this is 0x3F, with 26
				// leading zeros, so 32 - 26 = 6 is one past the last non-blank char.
				int lastNonSpace = 32 - BitOperations.LeadingZeroCount((uint)(~nonSpaceMask & 0xFF));
				return i + lastNonSpace;
			}

			i -= Vector128CharCount;
		}

		// The scalar scan starts again from the end, so any chars left between start and the last
		// vector block are covered.
		return TrimEndAsciiSpacesScalar(s, start);
	}

    #endregion

    #region AVX2 Implementations

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int IndexOfCharAvx2(ReadOnlySpan<char> span, char target)
	{
		ref byte searchSpace = ref Unsafe.As<char, byte>(ref MemoryMarshal.GetReference(span));
		// Same scheme as the SSE2 version, but with 16 chars per block; MoveMask yields 32 bits
		// and ExtractEvenBits reduces them to 16.
		int length = span.Length;
		int i = 0;

		Vector256<short> targetVector = Vector256.Create((short)target);

		// Process 16 characters at a time
		while (i + Vector256CharCount <= length)
		{
			Vector256<short> data = Unsafe.ReadUnaligned<Vector256<short>>(
				ref Unsafe.Add(ref searchSpace, i * sizeof(char)));

			Vector256<short> cmp = Avx2.CompareEqual(data, targetVector);
			int mask = Avx2.MoveMask(cmp.AsByte());

			if (mask != 0)
			{
				int charIndex = BitOperations.TrailingZeroCount((uint)ExtractEvenBits(mask));
				return i + charIndex;
			}

			i += Vector256CharCount;
		}

		// Handle remainder with SSE2 if available, otherwise scalar
		if (Sse2.IsSupported && i + Vector128CharCount <= length)
		{
			// The SSE2 call indexes the slice from 0, so a hit is shifted back by i and a miss
			// stays -1.
			int result = IndexOfCharSse2(span.Slice(i), target);
			return result >= 0 ? i + result : -1;
		}

		// Reached with fewer than 8 chars left, or when SSE2 is absent.
		return IndexOfCharScalarFrom(span, target, i);
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int IndexOfAnyCharAvx2(ReadOnlySpan<char> span, char c0, char c1, char c2, char c3)
	{
		ref byte searchSpace = ref Unsafe.As<char, byte>(ref MemoryMarshal.GetReference(span));
		int length = span.Length;
		int i = 0;

		Vector256<short> v0 = Vector256.Create((short)c0);
		Vector256<short> v1 = Vector256.Create((short)c1);
		Vector256<short> v2 = (c2 != '\0') ? Vector256.Create((short)c2) : Vector256<short>.Zero;
		Vector256<short> v3 = (c3 != '\0') ? Vector256.Create((short)c3) : Vector256<short>.Zero;
		bool useC2 = c2 != '\0', useC3 = c3 != '\0';

		while (i + Vector256CharCount <= length)
		{
			Vector256<short> data = Unsafe.ReadUnaligned<Vector256<short>>(
				ref Unsafe.Add(ref searchSpace, i * sizeof(char)));

			Vector256<short> cmp0 = Avx2.CompareEqual(data, v0);
			Vector256<short> cmp1 = Avx2.CompareEqual(data, v1);
			Vector256<short> combined = Avx2.Or(cmp0, cmp1);

			if (useC2)
				combined = Avx2.Or(combined, Avx2.CompareEqual(data, v2));
			if (useC3)
				combined = Avx2.Or(combined, Avx2.CompareEqual(data, v3));

			int mask = Avx2.MoveMask(combined.AsByte());

			if (mask != 0)
			{
				int charIndex = BitOperations.TrailingZeroCount((uint)ExtractEvenBits(mask));
				return i + charIndex;
			}

			i += Vector256CharCount;
		}

		// Handle remainder with SSE2 if available, otherwise scalar
		if (Sse2.IsSupported && i + Vector128CharCount <= length)
		{
			// The offset i is added only to a real hit, keeping -1 for no match.
			int result = IndexOfAnyCharSse2(span.Slice(i), c0, c1, c2, c3);
			return result >= 0 ? i + result : -1;
		}

		return IndexOfAnyCharScalarFrom(span, c0, c1, c2, c3, i);
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int TrimStartAsciiSpacesAvx2(ReadOnlySpan<char> s)
	{
		// Blank-prefix scan with 16 chars per block; a nonSpaceMask of 0xFFFF means every char in
		// the block is blank.
		ref byte searchSpace = ref Unsafe.As<char, byte>(ref MemoryMarshal.GetReference(s));
		int length = s.Length;
		int i = 0;

		Vector256<short> spaceVector = Vector256.Create((short)' ');
		Vector256<short> tabVector = Vector256.Create((short)'\t');

		while (i + Vector256CharCount <= length)
		{
			Vector256<short> data = Unsafe.ReadUnaligned<Vector256<short>>(
				ref Unsafe.Add(ref searchSpace, i * sizeof(char)));

			Vector256<short> cmp1 = Avx2.CompareEqual(data, spaceVector);
			Vector256<short> cmp2 = Avx2.CompareEqual(data, tabVector);
			Vector256<short> spaces = Avx2.Or(cmp1, cmp2);
			int mask = Avx2.MoveMask(spaces.AsByte());

			int nonSpaceMask = ExtractEvenBits(mask);
			if (nonSpaceMask != 0xFFFF)
			{
				// The inversion is kept to 16 bits so blocks of 16 blank chars are not mistaken
				// for a hit.
				int firstNonSpace = BitOperations.TrailingZeroCount((uint)(~nonSpaceMask & 0xFFFF));
				return i + firstNonSpace;
			}

			i += Vector256CharCount;
		}

		// Handle remainder
		if (Sse2.IsSupported && i + Vector128CharCount <= length)
			return TrimStartAsciiSpacesSse2(s.Slice(i)) + i;

		// Returns s.Length if the tail is blank too, matching the scalar contract.
		return TrimStartAsciiSpacesScalarFrom(s, i);
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int TrimEndAsciiSpacesAvx2(ReadOnlySpan<char> s, int start)
	{
		ref byte searchSpace = ref Unsafe.As<char, byte>(ref MemoryMarshal.GetReference(s));
		// For spans under 16 chars, i starts negative and the vector loop is skipped when start is
		// 0.
		int i = s.Length - Vector256CharCount;

		Vector256<short> spaceVector = Vector256.Create((short)' ');
		Vector256<short> tabVector = Vector256.Create((short)'\t');

		while (i >= start)
		{
			Vector256<short> data = Unsafe.ReadUnaligned<Vector256<short>>(
				ref Unsafe.Add(ref searchSpace, i * sizeof(char)));

			Vector256<short> cmp1 = Avx2.CompareEqual(data, spaceVector);
			Vector256<short> cmp2 = Avx2.CompareEqual(data, tabVector);
			Vector256<short> spaces = Avx2.Or(cmp1, cmp2);
			int mask = Avx2.MoveMask(spaces.AsByte());

			int nonSpaceMask = ExtractEvenBits(mask);
			if (nonSpaceMask != 0xFFFF)
			{
				// The highest blank-free bit gives the count of chars kept in this block, so i
				// plus that count is the exclusive end.
				int lastNonSpace = 32 - BitOperations.LeadingZeroCount((uint)(~nonSpaceMask & 0xFFFF));
				return i + lastNonSpace;
			}

			i -= Vector256CharCount;
		}

		// Handle remainder
		if (Sse2.IsSupported && i + Vector128CharCount >= start)
			return TrimEndAsciiSpacesSse2(s, start);

		// The SSE2 and scalar fallbacks both rescan from the end of s, so the result covers the
		// whole range down to start.
		return TrimEndAsciiSpacesScalar(s, start);
	}

    #endregion

    #region ARM AdvSimd Implementations

    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int IndexOfCharAdvSimd(ReadOnlySpan<char> span, char target)
	{
		ref char searchSpace = ref MemoryMarshal.GetReference(span);
		// The byte view is used for unaligned vector loads, and the char view for the per-char
		// rescan of a block.
		ref byte searchBytes = ref Unsafe.As<char, byte>(ref searchSpace);
		int length = span.Length;
		int i = 0;

		Vector128<ushort> targetVector = Vector128.Create((ushort)target);

		while (i + Vector128CharCount <= length)
		{
			// Load 8 characters (16 bytes) as Vector128<ushort>
			Vector128<ushort> data = Unsafe.ReadUnaligned<Vector128<ushort>>(
				ref Unsafe.Add(ref searchBytes, i * sizeof(char)));

			// Each ushort lane becomes 0xFFFF on a match and 0 otherwise.
			Vector128<ushort> cmp = AdvSimd.CompareEqual(data, targetVector);

			// Check if any comparison succeeded by converting to bytes and checking
			Vector128<byte> byteMask = AdvSimd.Arm64.AddPairwise(cmp.AsByte(), cmp.AsByte());

			// Extract the reduced value - if non-zero, at least one character matched
			ulong mask = Vector128.GetElement(byteMask.AsUInt64(), 0);

			// The pairwise sums of the 16 bytes fill the low 64 bits, so the value is non-zero
			// exactly when some lane matched; which lane is found by the loop below.
			if (mask != 0)
			{
				// Found a match, scan this block scalarly to determine which character
				for (int j = 0; j < Vector128CharCount; j++)
				{
					// j runs over the 8 chars of this block only, so the first match in order is
					// returned.
					if (Unsafe.Add(ref searchSpace, i + j) == target)
						return i + j;
				}
			}

			i += Vector128CharCount;
		}

		// Handle remainder with scalar
		return IndexOfCharScalarFrom(span, target, i);
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int IndexOfAnyCharAdvSimd(ReadOnlySpan<char> span, char c0, char c1, char c2, char c3)
	{
		ref char searchSpace = ref MemoryMarshal.GetReference(span);
		ref byte searchBytes = ref Unsafe.As<char, byte>(ref searchSpace);
		int length = span.Length;
		int i = 0;

		Vector128<ushort> v0 = Vector128.Create((ushort)c0);
		Vector128<ushort> v1 = Vector128.Create((ushort)c1);
		// Unused slots hold zero and are never compared, because useC2 and useC3 gate the ORs.
		Vector128<ushort> v2 = (c2 != '\0') ? Vector128.Create((ushort)c2) : Vector128<ushort>.Zero;
		Vector128<ushort> v3 = (c3 != '\0') ? Vector128.Create((ushort)c3) : Vector128<ushort>.Zero;
		bool useC2 = c2 != '\0', useC3 = c3 != '\0';

		while (i + Vector128CharCount <= length)
		{
			// Load 8 characters (16 bytes) as Vector128<ushort>
			Vector128<ushort> data = Unsafe.ReadUnaligned<Vector128<ushort>>(
				ref Unsafe.Add(ref searchBytes, i * sizeof(char)));

			Vector128<ushort> cmp0 = AdvSimd.CompareEqual(data, v0);
			Vector128<ushort> cmp1 = AdvSimd.CompareEqual(data, v1);
			Vector128<ushort> combined = AdvSimd.Or(cmp0, cmp1);

			if (useC2)
				combined = AdvSimd.Or(combined, AdvSimd.CompareEqual(data, v2));
			if (useC3)
				combined = AdvSimd.Or(combined, AdvSimd.CompareEqual(data, v3));

			// Check if any comparison succeeded
			Vector128<byte> byteMask = AdvSimd.Arm64.AddPairwise(combined.AsByte(), combined.AsByte());
			ulong mask = Vector128.GetElement(byteMask.AsUInt64(), 0);

			if (mask != 0)
			{
				// Found a match, scan this block scalarly to determine which character
				for (int j = 0; j < Vector128CharCount; j++)
				{
					char ch = Unsafe.Add(ref searchSpace, i + j);
					// The rescan repeats the active-target test, so a block is only left without a
					// return when none of its chars match.
					if (ch == c0 || ch == c1 || (useC2 && ch == c2) || (useC3 && ch == c3))
						return i + j;
				}
			}

			i += Vector128CharCount;
		}

		return IndexOfAnyCharScalarFrom(span, c0, c1, c2, c3, i);
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int TrimStartAsciiSpacesAdvSimd(ReadOnlySpan<char> s)
	{
		ref char searchSpace = ref MemoryMarshal.GetReference(s);
		// The reduced mask is compared with ulong.MaxValue to decide whether to rescan; the scalar
		// loop over the block then decides the actual index.
		ref byte searchBytes = ref Unsafe.As<char, byte>(ref searchSpace);
		int length = s.Length;
		int i = 0;

		Vector128<ushort> spaceVector = Vector128.Create((ushort)' ');
		Vector128<ushort> tabVector = Vector128.Create((ushort)'\t');

		while (i + Vector128CharCount <= length)
		{
			// Load 8 characters (16 bytes) as Vector128<ushort>
			Vector128<ushort> data = Unsafe.ReadUnaligned<Vector128<ushort>>(
				ref Unsafe.Add(ref searchBytes, i * sizeof(char)));

			Vector128<ushort> cmp1 = AdvSimd.CompareEqual(data, spaceVector);
			Vector128<ushort> cmp2 = AdvSimd.CompareEqual(data, tabVector);
			Vector128<ushort> spaces = AdvSimd.Or(cmp1, cmp2);

			// Check if all comparisons succeeded
			Vector128<byte> byteMask = AdvSimd.Arm64.AddPairwise(spaces.AsByte(), spaces.AsByte());
			ulong mask = Vector128.GetElement(byteMask.AsUInt64(), 0);

			if (mask != ulong.MaxValue)
			{
				// Found a non-whitespace character, scan this block scalarly
				for (int j = 0; j < Vector128CharCount; j++)
				{
					char ch = Unsafe.Add(ref searchSpace, i + j);
					if (ch != ' ' && ch != '\t')
						return i + j;
				}
			}

			// Reached when the block holds only spaces and tabs, so the scan moves on to the next
			// 8 chars.
			i += Vector128CharCount;
		}

		return TrimStartAsciiSpacesScalarFrom(s, i);
	}

	[MethodImpl(MethodImplOptions.AggressiveOptimization)]
	private static int TrimEndAsciiSpacesAdvSimd(ReadOnlySpan<char> s, int start)
	{
		ref char searchSpace = ref MemoryMarshal.GetReference(s);
		ref byte searchBytes = ref Unsafe.As<char, byte>(ref searchSpace);
		// Starts at the last full block of 8; spans shorter than 8 give a negative i and go
		// straight to the scalar scan.
		int i = s.Length - Vector128CharCount;

		Vector128<ushort> spaceVector = Vector128.Create((ushort)' ');
		Vector128<ushort> tabVector = Vector128.Create((ushort)'\t');

		while (i >= start)
		{
			// Load 8 characters (16 bytes) as Vector128<ushort>
			Vector128<ushort> data = Unsafe.ReadUnaligned<Vector128<ushort>>(
				ref Unsafe.Add(ref searchBytes, i * sizeof(char)));

			Vector128<ushort> cmp1 = AdvSimd.CompareEqual(data, spaceVector);
			Vector128<ushort> cmp2 = AdvSimd.CompareEqual(data, tabVector);
			Vector128<ushort> spaces = AdvSimd.Or(cmp1, cmp2);

			// Check if all comparisons succeeded
			Vector128<byte> byteMask = AdvSimd.Arm64.AddPairwise(spaces.AsByte(), spaces.AsByte());
			ulong mask = Vector128.GetElement(byteMask.AsUInt64(), 0);

			if (mask != ulong.MaxValue)
			{
				// Found a non-whitespace character, scan this block scalarly (in reverse)
				for (int j = 7; j >= 0; j--)
				{
					// Scanning j from 7 down finds the last non-blank char of the block, and the +
					// 1 makes the end exclusive.
					char ch = Unsafe.Add(ref searchSpace, i + j);
					if (ch != ' ' && ch != '\t')
						return i + j + 1;
				}
			}

			i -= Vector128CharCount;
		}

		// Rescans from the end of s down to start, covering the chars below the last block that
		// was checked.
		return TrimEndAsciiSpacesScalar(s, start);
	}

    #endregion

    #region Helpers

    /// <summary>
    /// Packs bit 2k of mask into bit k, which turns MoveMask's two bits per 16-bit char into one
    /// bit per char.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int ExtractEvenBits(int mask)
	{
		// For short vectors, we get 2 bits per element. Extract every other bit.
		// Use BMI2 PEXT on x64 if available
		if (Bmi2.X64.IsSupported)
		{
			// PEXT mask: 0x55555555 extracts bits at even indices
			return (int)Bmi2.X64.ParallelBitExtract((uint)mask, 0x55555555UL);
		}

		// Scalar extraction
		int result = 0;
		// Sixteen iterations cover the 32-bit AVX2 mask; for a 16-bit SSE2 mask the upper bits are
		// zero and add nothing.
		for (int i = 0; i < Vector256CharCount; i++)
		{
			if ((mask & (1 << (i * 2))) != 0)
				result |= (1 << i);
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int IndexOfCharScalarFrom(ReadOnlySpan<char> span, char target, int startIndex)
	{
		ref char searchSpace = ref MemoryMarshal.GetReference(span);
		int length = span.Length;

		// startIndex is a block boundary reached by a vector loop, so the returned index is
		// relative to the whole span.
		for (int i = startIndex; i < length; i++)
		{
			if (Unsafe.Add(ref searchSpace, i) == target)
				return i;
		}

		return -1;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int IndexOfAnyCharScalarFrom(ReadOnlySpan<char> span, char c0, char c1, char c2, char c3, int startIndex)
	{
		ref char searchSpace = ref MemoryMarshal.GetReference(span);
		int length = span.Length;
		// Same '\0' rule as the public entry point, so vector and scalar paths agree on which
		// targets are active.
		bool useC2 = c2 != '\0', useC3 = c3 != '\0';

		for (int i = startIndex; i < length; i++)
		{
			char ch = Unsafe.Add(ref searchSpace, i);
			if (ch == c0 || ch == c1 ||
				(useC2 && ch == c2) || (useC3 && ch == c3))
				return i;
		}

		return -1;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int TrimStartAsciiSpacesScalarFrom(ReadOnlySpan<char> s, int startIndex)
	{
		ref char searchSpace = ref MemoryMarshal.GetReference(s);
		int length = s.Length;

		for (int i = startIndex; i < length; i++)
		{
			char ch = Unsafe.Add(ref searchSpace, i);
			if (ch != ' ' && ch != '\t')
				return i;
		}

		// The whole tail is blank, so the result is the length, just as in
		// TrimStartAsciiSpacesScalar.
		return length;
	}

    #endregion
}
