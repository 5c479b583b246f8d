/*
 * Checks the status byte of an STM reboot response, read as CMD_STM_ID_REBOOT_ANS, under one of
 * two rules chosen at construction. In the plain mode only REBOOT_STM_ANS_READY succeeds and every
 * other value gives a single reboot error. In the reflashing mode, codes 254 and 255 get their own
 * errors as their messages state, and anything else is reported as an internal or unknown error.
 */
using Author.GlobalConf;
using System;
using System.Buffers.Binary;
using DORNEVAN.Common;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

/// <summary>
/// Parser for responses on STM reset command;
/// valid only for protocol version `2.1`+
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal readonly struct STMResetParser21
    : IUserDataProcessor
{
    /// <summary>
    /// True selects the detailed mapping of raw codes; false selects the plain ready-or-fail check.
    /// </summary>
    private readonly bool afterReflashing;

    public STMResetParser21(bool afterReflashing)
    {
        this.afterReflashing = afterReflashing;
    }

    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for NRF settings reset response; awaiting [{1}]");
        }

        ref var statusByte = ref Unsafe.As<byte, CMD_STM_ID_REBOOT_ANS>(
            ref MemoryMarshal.GetReference(bytes));

        // simple status parse for non-reflashing state
        if (!this.afterReflashing)
        {
            if (statusByte != CMD_STM_ID_REBOOT_ANS.REBOOT_STM_ANS_READY)
            {
                return new InvalidOperationException("Unable to reboot device");
            }

            return Result.Ok();
        }

        // parse for reflashing state (mapping over MCU status responses)
        return statusByte switch
        {
            (CMD_STM_ID_REBOOT_ANS)254 => (Exception)new InvalidOperationException(
                "Unable to reboot while engine is running"),

            CMD_STM_ID_REBOOT_ANS.REBOOT_STM_ANS_READY => Result.Ok(),

            (CMD_STM_ID_REBOOT_ANS)255 => (Exception)new OperationCanceledException(
                "Invalid mode to reboot device; reboot was cancelled"),

            _ => (Exception)new InvalidOperationException("Internal/unknown error")
        };
    }
}
