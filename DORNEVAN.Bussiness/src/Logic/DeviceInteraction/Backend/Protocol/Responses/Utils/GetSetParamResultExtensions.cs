/*
 * Builds the error messages for a parameter reply that is secured or missing, or that carries
 * empty data. Each message fills the parameter id and client into a fixed text, and the second
 * also names the ParamData property.
 */
using System;
using DORNEVAN.Common.Text;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils;

internal static class GetSetParamResultExtensions
{
    public static String ErrorStringForParamSecuredOrNotExists(
        CLIENT_CODE_TYPE client,
        PARAM_ID_TYPE paramId)
    {
        return ZeroString.Format(
            "ParamId [{0}] not exists or could be accessed on [{1}]",
            paramId, client);
    }

    public static String ErrorStringForEmptyData(
        CLIENT_CODE_TYPE client,
        PARAM_ID_TYPE paramId)
    {
        return ZeroString.Format(
            "ParamId [{0}] on [{1}]: response with empty {2}",
            paramId, client, nameof(GetSetParamResult.ParamData));
    }
}
