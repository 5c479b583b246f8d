/*
 * Maps an STM state reply of at least two bytes to SystemInfoStatus, reading the payload in place
 * as TRG values with no copying into intermediate buffers.
 */
using DORNEVAN.Common;
using IglaLib;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using static Author.GlobalConf.TRG;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10
{
    internal readonly struct GetSTMStateParser10 : IUserDataProcessor<SystemInfoStatus>
    {
        public Result<SystemInfoStatus> Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < sizeof(ushort))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for STM state response; awaiting [{sizeof(ushort)}]");

            ref var refer = ref MemoryMarshal.GetReference(bytes);
            ref var prgReference = ref Unsafe.As<byte, Author.GlobalConf.TRG>(ref refer);
            ref var appReference = ref Unsafe.As<byte, Author.GlobalConf.TRG>(ref Unsafe.Add(ref refer, 1));

            // TRG_TRUE in the first byte casts 1 to SystemInfoStatus and any other value casts 0;
            // the result depends only on that first byte.
            return (SystemInfoStatus)((prgReference == TRG_TRUE) ? 1 : 0);
        }
    }
}
