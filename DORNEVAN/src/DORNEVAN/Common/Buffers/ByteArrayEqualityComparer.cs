using System.Buffers.Binary;
using System.Collections;
using System.Runtime.CompilerServices;
using CommunityToolkit.HighPerformance;

namespace DORNEVAN.Common.Buffers;

/// <summary>byte 배열의 일치 비교기(byte 배열 전용 Dictionary Key로 사용하려면 IEqualityComparer&lt;byte[]&gt; 인스턴스를 요구하기 때문)</summary>
public sealed class ByteArrayEqualityComparer : ISingleton<ByteArrayEqualityComparer>, IReadOnlySpanEqualityComparer<byte>
{
    /// <summary>비교기 인스턴스</summary>
    public static ByteArrayEqualityComparer Instance { get; } = new();

    /// <summary>한 <c>byte</c> 배열과 다른 한 <c>byte</c> 배열이 등가인지 비교</summary>
    /// <param name="left">등가 비교할 왼쪽 <c>byte</c> 배열</param>
    /// <param name="right">등가 비교할 오른쪽 <c>byte</c> 배열</param>
    /// <returns><c>left</c> 배열과 <c>right</c> 배열이 서로 등가이면 <c>true</c> 아니면 <c>false</c></returns>
    public bool Equals(ReadOnlySpan<byte> left, ReadOnlySpan<byte> right)
        => left.SequenceEqual(right);

    /// <summary><c>byte</c> 배열의 Hash 코드를 계산</summary>
    /// <param name="key">Hash 코드를 계산할 <c>byte</c> 배열</param>
    /// <returns><c>key</c> 배열의 해시 코드</returns>
    public int GetHashCode(ReadOnlySpan<byte> key)
        => key.GetDjb2HashCode();
}
