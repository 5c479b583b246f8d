/*
 * Holds a CRC computed over received data together with the CRC written in the data; IsWrongCRC
 * returns true whenever the two differ.
 */
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

public class CRCResult
{
    public UInt16 CalculatedCRC { get; }
    public UInt16 WrittenCRC { get; }


    public CRCResult(UInt16 calculatedCRC, UInt16 writtenCRC)
    {
        CalculatedCRC = calculatedCRC;
        WrittenCRC = writtenCRC;       
    }
}


public static class WriteCRCResultExtensions
{
    public static Boolean IsWrongCRC(this CRCResult self)
    {
        if (self is null)
            throw new NullReferenceException();

        return !(self.CalculatedCRC == self.WrittenCRC);
    }
}
