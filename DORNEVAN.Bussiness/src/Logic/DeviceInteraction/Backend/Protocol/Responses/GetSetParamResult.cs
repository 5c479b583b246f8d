/*
 * Describes the reply to a parameter read or write. It is either a found parameter with its id,
 * data type, access right and raw data, or, from the parameterless constructor, a marker that the
 * parameter is secured or absent.
 */
using System.Linq;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

public class GetSetParamResult
{
    public bool ParamSecuredOrNotExist { get; }
    public PARAM_ID_TYPE ParamId { get; }
    public PARAM_DATA_TYPE ParamType { get; }
    public PARAM_ACCESS_TYPE AccessRight { get; }
    public byte[] ParamData { get; }

    public GetSetParamResult()
    {
        // Placeholder values: undefined id and type, _U access and a zero-length data array, so
        // ParamData is not null in this case.
        ParamSecuredOrNotExist = true;
        ParamId = PARAM_ID_TYPE.UNDEFINED;
        ParamType = PARAM_DATA_TYPE.UNDEF;
        AccessRight = PARAM_ACCESS_TYPE._U;
        ParamData = Enumerable.Empty<byte>().ToArray();
    }

    public GetSetParamResult(
        PARAM_ID_TYPE paramId,
        PARAM_DATA_TYPE paramDataType,
        PARAM_ACCESS_TYPE paramAccess,
        byte[] data
        )

    {
        ParamSecuredOrNotExist = false;
        ParamId = paramId;
        ParamType = paramDataType;
        AccessRight = paramAccess;
        ParamData = data;
    }

    public string DumpAsString()
    {
        // ParamData is left out of the dump.
        return $"ParamSecuredOrNotExist: [{ParamSecuredOrNotExist}]; "        + 
               $"ParamId: [{ParamId}]; "                                     + 
               $"ParamType: [{ParamType}]; "                                 + 
               $"AccessRight: [{AccessRight}]";
    }
}
