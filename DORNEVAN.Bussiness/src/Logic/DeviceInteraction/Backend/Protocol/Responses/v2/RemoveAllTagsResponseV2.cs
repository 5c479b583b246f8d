namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

using Author.GlobalConf;

using IglaLibAF.Gen.v2.Responses.Codes.rw.b_180.l_2.g_2.i_17;

/// <summary>
/// Accepts only replies whose header id is the tag-removal id.
/// </summary>
public sealed class RemoveAllTagsResponseV2 : RemoveAllPeripheralsResponseV2
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RemoveAllTagsResponseV2" /> class.
    /// </summary>
    public RemoveAllTagsResponseV2() : base(CMD_NRF_ID.CMD_NRF_ID_REMOVE_EZTAGS)
    {
    }
}
