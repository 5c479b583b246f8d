/*
 * Checks the reply to an STM reboot command, read in place as a CMD_STM_ID_REBOOT_ANS value. The
 * afterReflashing constructor flag chooses between a short mapping and one that reports why a
 * reboot was refused. The length check uses the size of CMD_STATUS.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20
{
    [StructLayout(LayoutKind.Auto)]
    internal readonly struct STMResetParser21(bool afterReflashing) : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < sizeof(CMD_STATUS))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for NRF settings reset response; awaiting [{sizeof(CMD_STATUS)}]");

            ref var cmdReference = ref Unsafe.As<byte, CMD_STM_ID_REBOOT_ANS>(ref MemoryMarshal.GetReference(bytes));

            // Without the flag, only CMD_STM_ID_REBOOT_ALLOWED succeeds, and every refusal gives
            // the same generic error.
            if (!afterReflashing)
            {
                return cmdReference switch
                {
                    CMD_STM_ID_REBOOT_ANS.CMD_STM_ID_REBOOT_ALLOWED => Result.Ok(),
                    _ => new InvalidOperationException("Unable to reboot device")
                };
            }

            // After reflashing, refusals are told apart: a running engine gives
            // InvalidOperationException, a wrong mode gives OperationCanceledException, and any
            // other value is an unknown error.
            return cmdReference switch
            {
                CMD_STM_ID_REBOOT_ANS.CMD_STM_ID_REBOOT_DENIED_RUN => new InvalidOperationException("Unable to reboot while engine is running"),
                CMD_STM_ID_REBOOT_ANS.CMD_STM_ID_REBOOT_ALLOWED => Result.Ok(),
                CMD_STM_ID_REBOOT_ANS.CMD_STM_ID_REBOOT_DENIED_MODE => new OperationCanceledException("Invalid mode to reboot device; reboot was cancelled"),
                _ => new InvalidOperationException("Internal/unknown error"),
            };
        }
    }
}
