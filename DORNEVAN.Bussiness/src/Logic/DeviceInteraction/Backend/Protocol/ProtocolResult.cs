/*
 * Wraps a decoded reply value with a status code, the protocol version that produced it, and a
 * message. Instances come only from the static factories: success sets "No error", and failure
 * stores default(T) unless a value is passed. The extensions classify a result by its status and
 * expose a byte array result as a span.
 */
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

#nullable enable
public class ProtocolResult<T>
{
    public T Result { get; }
    public ProtocolStatusCode StatusCode { get;  }
    public ProtocolVersion ProtocolVersion { get;  }
    public string Message { get;  }

    private static readonly string SuccessMessage = "No error";

    protected ProtocolResult(ProtocolStatusCode statusCode, ProtocolVersion version, string message, T value)
    {
        Result = value;

        StatusCode = statusCode;
        ProtocolVersion = version;
        Message = message;
    }

    /// <summary>
    /// Lets a result be used where T is expected; a null result throws NullReferenceException here.
    /// </summary>
    public static implicit operator T (ProtocolResult<T> protocolResult)
    {
        return protocolResult.Result;
    }

    public override string ToString()
    {
        // A value equal to default(T), such as 0 for int or null for a reference type, prints as
        // "default".
        if (Object.Equals(Result, default(T)))
        {
            return "default";
        }

        return Result!.ToString()!;
    }

    public static ProtocolResult<T> ValidResult(ProtocolVersion version, T value)
    {
        return new ProtocolResult<T>(ProtocolStatusCode.Success, version, SuccessMessage, value);
    }

    public static ProtocolResult<T> InvalidResult(ProtocolVersion version, ProtocolStatusCode statusCode, string message)
    {
        return new ProtocolResult<T>(statusCode, version, message, default(T)!);
    }

    public static ProtocolResult<T> InvalidResult(ProtocolVersion version, ProtocolStatusCode statusCode, string message, T value)
    {
        return new ProtocolResult<T>(statusCode, version, message, value);
    }
}

public static class ProtocolResultExtensions
{
    public static Boolean IsValidResult<T>(this ProtocolResult<T> self)
    {
        if (self is null)
            throw new NullReferenceException();

        return (self.StatusCode == ProtocolStatusCode.Success);
    }

    public static Boolean IsInvalidResult<T>(this ProtocolResult<T> self)
    {
        return !self.IsValidResult();
    }

    public static Boolean IsNotSupported<T>(this ProtocolResult<T> self)
    {
        if (self is null)
            throw new NullReferenceException();

        // True only for status ErrorEmptyInput.
        return (self.StatusCode == ProtocolStatusCode.ErrorEmptyInput);
    }

    public static ReadOnlySpan<byte> AsSpan(this ProtocolResult<byte[]> self)
    {
        if (self is null)
            throw new NullReferenceException();

        // The cast goes through the implicit operator; a null array gives an empty span.
        return new ReadOnlySpan<byte>((byte[])self);
    }
}
