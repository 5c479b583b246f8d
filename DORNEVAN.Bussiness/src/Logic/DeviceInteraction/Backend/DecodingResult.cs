/*
 * Carries a decoded command. The parameterless form and Default hold an empty array with
 * IsCommandReady false, and the data constructor marks the result ready only for non-empty data.
 */
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    internal readonly struct DecodingResult
    {
        public static DecodingResult Default { get; } = new DecodingResult();

        public readonly bool IsCommandReady;
        public readonly byte[] Data;

        public DecodingResult()
        {
            Data = Array.Empty<byte>();
            IsCommandReady = false;
        }

        public DecodingResult(byte[] data)
        {
            IsCommandReady = data.Length != 0;
            Data = data;
        }
    }
}
