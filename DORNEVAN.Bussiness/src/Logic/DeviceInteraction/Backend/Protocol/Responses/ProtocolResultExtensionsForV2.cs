/*
 * Tells whether a result came from protocol version 2 and, combined with a success status, whether
 * it is a valid version 2 reply; a null result throws NullReferenceException.
 */
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

public static class ProtocolResultExtensionsForV2
{
    public static Boolean IsProtocolVersion2<T>(this ProtocolResult<T> self)
    {
        if (self is null)
            throw new NullReferenceException();

        return self.ProtocolVersion == ProtocolVersion.v2;
    }

    public static bool IsValidResponseForV2<T>(this ProtocolResult<T> self)
    {
        return self.IsProtocolVersion2() && self.IsValidResult();
    }
}
