/*
 * Tells whether a result came from protocol version 1 and, combined with a success status, whether
 * it is a valid version 1 reply; a null result throws NullReferenceException.
 */
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

public static class ProtocolResultExtensionsForV1
{
    public static Boolean IsProtocolVersion1<T>(this ProtocolResult<T> self)
    {
        if (self is null)
            throw new NullReferenceException();

        return self.ProtocolVersion == ProtocolVersion.v1;
    }

    public static Boolean IsValidResponseForV1<T>(this ProtocolResult<T> self)
    {
        return self.IsProtocolVersion1() && self.IsValidResult();
    }
}
