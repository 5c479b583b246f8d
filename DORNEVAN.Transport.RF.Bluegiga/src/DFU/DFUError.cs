/*
 * Checks a DFU control-point reply against the single success code: index 1 holds the command and
 * index 2 holds its status. EnsureDFUSuccess throws on any other status. CheckDFUResponse reports
 * a null argument, a short reply or a failing status as a failed Result built from an exception,
 * and otherwise returns Result.Ok().
 */
using DORNEVAN.Common;
using Bluegiga.BLE.Events.ATTClient;
using System;

namespace DORNEVAN.Transport.RF.Bluegiga.DFU
{
    internal static class DfuError
    {
        public static void EnsureDFUSuccess(AttributeValueEventArgs result)
        {
            var resultData = result.value;
            if (resultData[2] != (byte)DFUResponseCode.Succes_1)
            {
                var responded = resultData[2];
                throw new Exception($"Assertion failed while testing command [{resultData[1]}] response status: [{responded}]");
            }
        }

        public static Result CheckDFUResponse(AttributeValueEventArgs result)
        {
            if(result == null) return new ArgumentNullException(nameof(result), "Input attribute is null");
            
            var response = result.value;
            // A reply shorter than three bytes has no status byte, so it is rejected before index
            // 2 is read.
            if(response != null && response.Length < 3) return new InvalidOperationException($"Insufficient length for DFU response; actual length is [{response.Length}] while minimal size must be 3");
            
            var responded = response[2];
            if (response[2] != (byte)DFUResponseCode.Succes_1) return new InvalidOperationException($"Assertion failed while testing command [{response[1]}] response status: [{responded}]; awaiting [{(byte)DFUResponseCode.Succes_1}]");
            return Result.Ok();
        }
    }

    /// <summary>
    /// Status byte (index 2) of a secure DFU control point reply.
    /// </summary>
    internal enum DFUResponseCode : byte
    {
        Succes_1 = 0x01
    }
}
