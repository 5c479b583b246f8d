using System.Text;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;

/// <summary>
/// Get/SetParam reply body (what follows the UIMP 2.0 header): byte 0 = access &lt;&lt; 4 | data
/// type, then the value little-endian, which the inner parser reads. An empty body means the
/// device has no such parameter; access NONE means the parameter is secured.
/// </summary>
internal readonly struct GetSetParamParser<TResult, TParser>(TParser valueParser) : IUserDataProcessor<TResult>
    where TParser : IUserDataProcessor<TResult>
{
    public Result<TResult> Execute(ReadOnlySpan<byte> bytes)
    {
        var checkResult = GetSetParamBody.Check(bytes);
        return checkResult ? valueParser.Execute(bytes[1..]) : Result.Error<TResult>(checkResult.Exception);
    }
}

/// <summary>
/// The same for a reply whose value is only checked (e.g. the echo of a written value).
/// </summary>
internal readonly struct GetSetParamParser<TParser>(TParser valueParser) : IUserDataProcessor
    where TParser : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        var checkResult = GetSetParamBody.Check(bytes);
        return checkResult ? valueParser.Execute(bytes[1..]) : checkResult;
    }
}

file static class GetSetParamBody
{
    public static Result Check(ReadOnlySpan<byte> bytes)
    {
        var body = new GetSetParamResponseParser(bytes);
        if (body.IsParamNotExists)
            return new KeyNotFoundException("Parameter is not present on device");
        if (!body.IsAccessible)
            return new UnauthorizedAccessException("Parameter is secured on device");
        return Result.Ok();
    }
}

/// <summary>
/// ASCII text up to the first zero byte (or the whole span when there is none).
/// </summary>
internal readonly struct ZeroTerminatedStringParser(bool failureOnEmptyString) : IUserDataProcessor<string>
{
    public Result<string> Execute(ReadOnlySpan<byte> bytes)
    {
        var end = bytes.IndexOf((byte)0);
        var text = Encoding.ASCII.GetString(end < 0 ? bytes : bytes[..end]);
        if (failureOnEmptyString && text.Length == 0)
            return new InvalidOperationException("Empty string in response");
        return text;
    }
}

/// <summary>
/// A big-endian 16-bit value must be present; its value is not used.
/// </summary>
internal readonly struct UInt16BigEndianParserNoResult : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (!BinaryPrimitives.TryReadUInt16BigEndian(bytes, out _))
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for response; awaiting [{sizeof(ushort)}]");
        return Result.Ok();
    }
}

/// <summary>
/// The STM firmware revision: its build date as 4 bytes, [0, yy, mm, dd] in BCD.
/// </summary>
internal readonly struct STMFirmwareDateVersionParser : IUserDataProcessor<DateTime>
{
    public Result<DateTime> Execute(ReadOnlySpan<byte> bytes)
    {
        if (!STMFirmwareDateVersion.TryFromData(bytes, true, out var dateVersion))
            return new InvalidOperationException("Unable to parse STM firmware (date) version");
        return dateVersion.Date;
    }
}
