/*
 * Declares three holders that each pair a StageResult with one stage's data: input bytes with a
 * device id, a request id, or output bytes. Fields are set once from the constructor without null
 * checks, and arrays are kept by reference.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using System.Reactive.Linq;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend
{
    internal class ReadDataResult
    {
        public readonly byte[] AzInData;
        public readonly uint DeviceId;
        public readonly StageResult Result;

        public ReadDataResult(byte[] azInData, uint deviceId, StageResult result)
        {
            AzInData = azInData;
            DeviceId = deviceId;
            Result = result;
        }
    }

    internal class WaitingResult
    {
        public readonly string RequestId;
        public readonly StageResult Result;

        public WaitingResult(string requestId, StageResult result)
        {
            RequestId = requestId;
            Result = result;
        }
    }

    internal class CalculateKeyResult
    {
        public readonly byte[] AzOutData;
        public readonly StageResult Result;

        public CalculateKeyResult(byte[] azOutData, StageResult result)
        {
            AzOutData = azOutData;
            Result = result;
        }
    }
}
