/*
 * Pairs a firmware target with a version value; UnknownVersion is true when the version equals
 * default(T), such as 0 for a numeric T.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

public class GetVersionResult<T>
{   
    public FW_VERSION_TYPE Target { get; }
    public T Version { get; }
    public Boolean UnknownVersion => Version.Equals(default(T));

    public GetVersionResult(FW_VERSION_TYPE target, T version)
    {
        Target = target;
        Version = version;
    }
}
