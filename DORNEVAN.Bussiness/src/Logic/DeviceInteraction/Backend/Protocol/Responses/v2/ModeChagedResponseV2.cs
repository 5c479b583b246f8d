/*
 * Parses the device's reply to the NRF mode command into a mode value. Three checks run in order:
 * empty input, then message size, then the four-part header. Each failure returns an invalid v2
 * result with its own status code and a description built from the same span. Only when all three
 * pass is the first byte after the header read and cast to the mode enum.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

using System.Buffers.Binary;

using Author.GlobalConf;

using GlobalConf.Core;

using IglaLibAF.Gen.v2.Responses.Codes.rw.b_0.l_2.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_0.l_2.g_2.i_9;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_180.l_2.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_180.l_2.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_64.l_2.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_64.l_2.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_64.l_2.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_65.l_2.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_65.l_2.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_65.l_2.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_66.l_2.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_66.l_2.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_66.l_2.g_2.i_6;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_67.l_2.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_67.l_2.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.rw.b_67.l_2.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_2.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_2.g_2.i_9;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_4.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_4.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_4.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_4.g_2.i_6;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_4.g_2.i_8;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_4.g_2.i_9;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_4.g_2.i_10;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_8.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_8.g_2.i_8;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_8.g_2.i_9;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_21.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_21.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_23.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_23.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_23.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_24.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_24.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_24.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_41.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_41.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_41.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_43.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_43.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_43.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_44.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_44.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_44.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_61.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_61.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_61.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_63.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_63.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_63.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_64.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_64.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_64.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_101.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_101.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_0.l_101.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_6.l_0.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_6.l_0.g_2.i_8;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_8.l_0.g_2.i_3;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_8.l_0.g_2.i_4;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_8.l_0.g_2.i_5;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_8.l_0.g_2.i_9;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_8.l_0.g_2.i_10;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_8.l_0.g_2.i_11;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_8.l_0.g_2.i_22;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_8.l_0.g_2.i_23;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_8.l_0.g_2.i_24;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_8.l_0.g_2.i_25;
using IglaLibAF.Gen.v2.Responses.Codes.ro.b_8.l_0.g_3.i_129;

/// <summary>
/// Stateless parser, so one instance can be reused for any number of replies.
/// </summary>
public sealed class ModeChagedResponseV2 : IProtocolResponse<CMD_NRF_ID_MODE_TYPE>
{
    /// <summary>
    /// Client, Command, Group and Id together make up the header this reply must carry.
    /// </summary>
    private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.CMD_CLIENT_NRF;
    /// <summary>
    /// The same four constants go to both the header check and its error description, so the
    /// reported expectation always matches what was tested.
    /// </summary>
    private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_WRITE_RESTORE;
    private const CMD_GROUP_ID Group = CMD_GROUP_ID.CMD_GROUP_NRF_ID;
    private const CMD_NRF_ID Id = CMD_NRF_ID.CMD_NRF_ID_MODE;
    /// <summary>
    /// sizeof on an enum gives the size of its underlying integer type, so this expected body
    /// length follows that type's declaration.
    /// </summary>
    private const int AdditionalDataLength = sizeof(CMD_NRF_ID_MODE_TYPE);

    /// <inheritdoc cref="IProtocolResponse{T}"/>
    public ProtocolResult<CMD_NRF_ID_MODE_TYPE> FromByteArray(byte[] input)
    {
        // EmptyInput
        ReadOnlySpan<byte> data = input;
        // A null array converts to an empty span, so a null input also ends up here rather than
        // throwing.
        if (data.IsEmpty)
        {
            // The empty case gets its own status code so callers can tell "nothing received" apart
            // from a malformed reply.
            return ProtocolResult<CMD_NRF_ID_MODE_TYPE>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorEmptyInput,
                data.MakeErrorDescriptionForEmptyMessage());
        }

        // ErrorInvalidMessageSize
        if (!data.CheckForDataLengthIglaX(AdditionalDataLength))
        {
            // A size check that fails stops parsing before the header is read, so the header check
            // never runs on a buffer of the wrong length.
            return ProtocolResult<CMD_NRF_ID_MODE_TYPE>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidMessageSize,
                data.MakeErrorForDataLengthIglaX(AdditionalDataLength));
        }

        // ErrorInvalidHeader
        if (!data.CheckValidIglaXHeader(Client, Command, Group, Id))
        {
            // A mismatch in any one of the four header parts lands here; the description is built
            // from the expected values.
            return ProtocolResult<CMD_NRF_ID_MODE_TYPE>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidHeader,
                data.MakeErrorDescriptionForIglaXHeader(Client, Command, Group, Id));
        }

        // Parse
        var body = data.SkipIglaXHeader();
        // This index is reached only after the length check has passed. Only one byte is cast, and
        // a cast to an enum does no range check, so a byte with no named member comes through as
        // its plain number.
        var mode = (CMD_NRF_ID_MODE_TYPE)body[0];
        // The protocol version is fixed at v2 on every path, valid or invalid.
        return ProtocolResult<CMD_NRF_ID_MODE_TYPE>.ValidResult(ProtocolVersion.v2, mode);
    }
}
