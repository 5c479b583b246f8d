// Stand-in for the car-security device: its advanced options, answered with the codes DORNEVAN.Bussiness's parsers read
// (README, "Device protocol"). Settings back to their defaults: UIMP 2.0 RunCommand STM 3 / NRF 6
// ([status][CMD_ID_PARAM_RES u16]), UIMP 1.0 events 0x1165 (user) / 0x1173 (all) to the node; the defaults are
// the parameter table as it stood at the first frame the device heard; user settings restore the node's
// read-write parameters, all settings every one (the PIN too). Button learnings: ignore list (STM 2, events
// 0x1163/0x1164), SOS (STM 4, event 0x1166), warning (STM 5, event 0x1167), alternative service (STM 7); a run
// learns at once the button the user presses (PressedButton) into its parameter, except the ignore-button run,
// which lasts its timeout or until stopped and counts one ignored button; while it lasts, other learnings are
// refused as busy. A device without a button's parameter does not support its learning. The radio modes
// (pairing, DFU) are changed in SimulatedDevice.cs, unless the device refuses the mode: then it answers the
// mode it stays in.
using System.Buffers.Binary;
using System.Runtime.InteropServices;
using Author.GlobalConf;

namespace StandIns.Device;

public sealed partial class SimulatedDevice
{
    // CMD_STM_ID_BTNS answers (DORNEVAN.Bussiness) of the alternative service button learning
    private const byte ButtonNotSupported = 0, ButtonBusy = 1, ButtonDone = 2, ButtonAccepted = 5, ButtonCleared = 6;
    private const byte NoButton = 0xFF;

    private Dictionary<(SERVER_CODE_TYPE Node, PARAM_ID_TYPE Id), DeviceParameter>? defaults;
    private DateTime ignoreLearningEnds;

    /// <summary>The button the user presses during a learning run.</summary>
    public byte PressedButton { get; set; } = 1;

    /// <summary>How long an ignore-button learning run lasts (seconds); its start answers it.</summary>
    public byte IgnoreLearningTimeout { get; set; } = 30;

    /// <summary>True while an ignore-button learning run lasts.</summary>
    public bool IgnoreButtonLearning
    {
        get { lock (gate) return DateTime.UtcNow < ignoreLearningEnds; }
    }

    /// <summary>The radio modes the device refuses.</summary>
    public HashSet<CMD_NRF_ID_MODE_TYPE> RefusedModes { get; } = [];

    /// <summary>The replies to an advanced option's frame; null for any other frame.</summary>
    private IReadOnlyList<byte[]>? AnswerAdvanced(ReadOnlySpan<byte> request)
    {
        defaults ??= new(parameters);
        var command = (COMMAND_CODE_TYPE)request[2];
        var node = (SERVER_CODE_TYPE)new DestinationPart(request[1]).Dest;
        if (command == COMMAND_CODE_TYPE.CMD_CODE_SET_EVENT && request.Length >= 6)
            return Event(request, node);
        if (command == COMMAND_CODE_TYPE.CMD_CODE_MODECHANGED)
            return Refuses(request[3..]) ? [Reply(request, 3, Raw(NrfMode))] : null;
        if (!SpeaksUimp20 || request.Length < 6 || command is not (COMMAND_CODE_TYPE.CMD_CODE_RUN_COMMAND_REQ or COMMAND_CODE_TYPE.CMD_CODE_GET_STATUS_REQ))
            return null;

        var data = request[6..];
        var status = data.IsEmpty ? CMD_STATUS.CMD_STATUS_NA : (CMD_STATUS)data[0];
        var all = data.Length >= 3 && BinaryPrimitives.ReadInt16LittleEndian(data[1..]) == (short)CMD_ID_PARAM_RES.CMD_ID_PARAM_RES_ALL;
        byte[][]? answers = (command == COMMAND_CODE_TYPE.CMD_CODE_GET_STATUS_REQ, (CMD_GROUP_ID)request[3], BinaryPrimitives.ReadInt16LittleEndian(request[4..])) switch
        {
            (true, CMD_GROUP_ID.CMD_GROUP_ID_STM, (short)CMD_STM_ID.CMD_STM_ID_ADD_IGNORE_BTNS) => [[(byte)IgnoreLearningStatus()]],
            (false, CMD_GROUP_ID.CMD_GROUP_ID_STM, (short)CMD_STM_ID.CMD_STM_ID_ADD_IGNORE_BTNS) when status == CMD_STATUS.START => [[(byte)StartIgnoreLearning(), IgnoreLearningTimeout]],
            (false, CMD_GROUP_ID.CMD_GROUP_ID_STM, (short)CMD_STM_ID.CMD_STM_ID_ADD_IGNORE_BTNS) when status == CMD_STATUS.STOP => [[(byte)StopIgnoreLearning()]],
            // a reset runs a while: first "running", then "done"
            (false, CMD_GROUP_ID.CMD_GROUP_ID_STM, (short)CMD_STM_ID.CMD_STM_ID_DEFAULT_SETT) when data.Length >= 3
                => [[(byte)CMD_STATUS.CMD_STATUS_RUN], [(byte)RestoreDefaults(SERVER_CODE_TYPE.STM, all)]],
            (false, CMD_GROUP_ID.CMD_GROUP_ID_NRF, (short)CMD_NRF_ID.CMD_NRF_ID_DEFAULT_SETT) when data.Length >= 3 => [[(byte)RestoreDefaults(SERVER_CODE_TYPE.NRF, all)]],
            (false, CMD_GROUP_ID.CMD_GROUP_ID_STM, (short)CMD_STM_ID.CMD_STM_ID_ALARM_BTN_LEARN) => [[(byte)Learn(PARAM_ID_TYPE.PARAM_ID_ALARM_BTN)]],
            (false, CMD_GROUP_ID.CMD_GROUP_ID_STM, (short)CMD_STM_ID.CMD_STM_ID_USER_WARNING_BTN_LEARN) => [[(byte)Learn(PARAM_ID_TYPE.PARAM_ID_USER_WARNING_BTN)]],
            (false, CMD_GROUP_ID.CMD_GROUP_ID_STM, (short)CMD_STM_ID.CMD_START_SERVICE_TRAINING) => AlternativeServiceButton(status == CMD_STATUS.START),
            (false, CMD_GROUP_ID.CMD_GROUP_ID_NRF, (short)CMD_NRF_ID.CMD_NRF_ID_MODE) when Refuses(data) => [Raw(NrfMode)],
            _ => null,
        };
        if (answers is null) return null;
        var frame = request.ToArray();
        return Array.ConvertAll(answers, answer => Reply(frame, 6, answer, (byte)((byte)command | 0x80)));
    }

    /// <summary>UIMP 1.0 event [id u16 BE][TRG]: the reply repeats the id and answers a TRG (start: and the timeout).</summary>
    private IReadOnlyList<byte[]>? Event(ReadOnlySpan<byte> request, SERVER_CODE_TYPE node)
    {
        var value = (TRG)request[5];
        byte[]? answer = (EVENT_ID_TYPE)BinaryPrimitives.ReadInt16BigEndian(request[3..]) switch
        {
            EVENT_ID_TYPE.EVENT_ID_PIN_BTN_IGNOR_MODE_START when value == TRG.START => [(byte)(StartIgnoreLearning() == CMD_STATUS.RUNNING ? TRG.TRG_READY : TRG.TRG_ERROR), IgnoreLearningTimeout],
            EVENT_ID_TYPE.EVENT_ID_PIN_BTN_IGNOR_MODE_START when value == TRG.STOP => [(byte)(StopIgnoreLearning() == CMD_STATUS.OK ? TRG.TRG_CANCELED : TRG.TRG_ERROR)],
            EVENT_ID_TYPE.EVENT_ID_PIN_BTN_IGNOR_MODE_START => [(byte)(IgnoreLearningStatus() == CMD_STATUS.RUNNING ? TRG.TRG_READY : TRG.TRG_CANCELED)],
            EVENT_ID_TYPE.EVENT_ID_PIN_BTN_IGNOR_LIST_CLEAR => [(byte)Trg(Write(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_PIN_BTN_IGNOR, [0]) is [] ? CMD_STATUS.CMD_STATUS_NA : CMD_STATUS.OK)],
            EVENT_ID_TYPE.EVENT_ID_USER_SETT_IN_DFLT_SET => [(byte)Trg(RestoreDefaults(node, false))],
            EVENT_ID_TYPE.SET_ALL_SETTINGS_TO_DEFAULT => [(byte)Trg(RestoreDefaults(node, true))],
            EVENT_ID_TYPE.EVENT_ID_ALARM_BTN_LEARN => [(byte)Trg(Learn(PARAM_ID_TYPE.PARAM_ID_ALARM_BTN))],
            EVENT_ID_TYPE.EVENT_ID_USER_WARNING_BTN_LEARN => [(byte)Trg(Learn(PARAM_ID_TYPE.PARAM_ID_USER_WARNING_BTN))],
            _ => null,
        };
        return answer is null ? null : [Reply(request, 3, [.. request.Slice(3, 2), .. answer])];
    }

    /// <summary>The UIMP 1.0 answer to a run: ready, refused as busy (cancelled) or not supported.</summary>
    private static TRG Trg(CMD_STATUS status) => status switch
    {
        CMD_STATUS.OK => TRG.TRG_READY,
        CMD_STATUS.RUNNING => TRG.TRG_CANCELED,
        _ => TRG.TRG_ERROR,
    };

    private CMD_STATUS RestoreDefaults(SERVER_CODE_TYPE node, bool all)
    {
        foreach (var (key, parameter) in defaults!)
        {
            if (key.Node == node && (all || parameter.Access == PARAM_ACCESS_TYPE.PARAM_ACCESS_RW))
                parameters[key] = parameter;
        }

        return CMD_STATUS.OK;
    }

    /// <summary>The pressed button goes into the button's parameter: OK, busy (RUNNING) or not supported (NA).</summary>
    private CMD_STATUS Learn(PARAM_ID_TYPE button)
    {
        if (!parameters.TryGetValue((SERVER_CODE_TYPE.STM, button), out var parameter)) return CMD_STATUS.NOT_SUPPORTED;
        if (DateTime.UtcNow < ignoreLearningEnds) return CMD_STATUS.RUNNING;
        parameters[(SERVER_CODE_TYPE.STM, button)] = parameter with { Value = [PressedButton] };
        return CMD_STATUS.OK;
    }

    /// <summary>Training: accepted, then done with the button learned; cleaning (no button): accepted, then cleared.</summary>
    private byte[][] AlternativeServiceButton(bool training)
    {
        var key = (SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_ALT_SERV_BTN);
        if (!training && parameters.TryGetValue(key, out var parameter))
        {
            parameters[key] = parameter with { Value = [NoButton] };
            return [[ButtonAccepted], [ButtonCleared]];
        }

        return Learn(PARAM_ID_TYPE.PARAM_ID_ALT_SERV_BTN) switch
        {
            CMD_STATUS.OK => [[ButtonAccepted], [ButtonDone]],
            CMD_STATUS.RUNNING => [[ButtonBusy]],
            _ => [[ButtonNotSupported]],
        };
    }

    /// <summary>The run starts (again) and the user presses one button to ignore: RUNNING, or NA without an ignore list.</summary>
    private CMD_STATUS StartIgnoreLearning()
    {
        var key = (SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_PIN_BTN_IGNOR);
        if (!parameters.TryGetValue(key, out var count)) return CMD_STATUS.NOT_SUPPORTED;
        ignoreLearningEnds = DateTime.UtcNow.AddSeconds(IgnoreLearningTimeout);
        parameters[key] = count with { Value = [(byte)(count.Value[0] + 1)] };
        return CMD_STATUS.RUNNING;
    }

    private CMD_STATUS StopIgnoreLearning()
    {
        ignoreLearningEnds = default;
        return CMD_STATUS.OK;
    }

    /// <summary>RUNNING while a run lasts; OK (stopped) once it has ended.</summary>
    private CMD_STATUS IgnoreLearningStatus() => DateTime.UtcNow < ignoreLearningEnds ? CMD_STATUS.RUNNING : CMD_STATUS.OK;

    private bool Refuses(ReadOnlySpan<byte> data) => MemoryMarshal.TryRead(data, out CMD_NRF_ID_MODE_TYPE mode) && RefusedModes.Contains(mode);
}
