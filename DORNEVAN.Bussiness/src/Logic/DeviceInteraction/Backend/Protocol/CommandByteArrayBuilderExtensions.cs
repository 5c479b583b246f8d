/*
 * Appends typed values to a command builder by reinterpreting each value's raw memory. The
 * single-byte forms take the value's first byte in memory. The ushort and uint forms take two or
 * four bytes through BitConverter, which uses the machine's byte order. Each method returns the
 * same builder so calls chain, and bytes land in call order. A null builder throws
 * ArgumentNullException in AddByte and NullReferenceException in the other methods.
 */
using System;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

internal static class CommandByteArrayBuilderExtensions
{
    public static ICommandByteArrayBuilder AddByte<T>(this ICommandByteArrayBuilder self, T param) where T: struct
    {
        if (self is null)
            throw new ArgumentNullException(nameof(self));


        // Unsafe.As reads the first byte in memory of param with no range check. For a wider enum
        // on a little-endian machine this is the low byte, so 0x0102 yields 0x02.
        var singleByte =  Unsafe.As<T, byte>(ref param);
        return self.AddSingleRawByte(singleByte);
    }

    public static ICommandByteArrayBuilder AddUShort<T>(this ICommandByteArrayBuilder self, T param) where T: struct
    {
        if (self is null)
            throw new NullReferenceException();

        // Reads the first two bytes of param as a UInt16; on little-endian, 0x1234 is appended as
        // 34 12.
        var bytes = BitConverter.GetBytes(Unsafe.As<T, UInt16>(ref param));
        return self.AddRawBytes(bytes);
    }

    public static ICommandByteArrayBuilder AddUInt<T>(this ICommandByteArrayBuilder self, T param) where T: struct
    {
        if (self is null)
            throw new NullReferenceException();

        var bytes = BitConverter.GetBytes(Unsafe.As<T, UInt32>(ref param));
        return self.AddRawBytes(bytes);
    }

    public static ICommandByteArrayBuilder AddParamId(this ICommandByteArrayBuilder self, GlobalConf.PARAM_ID_TYPE paramId)
    {
        if (self is null)
            throw new NullReferenceException();

        // The parameter id is written as two bytes in machine order, the same as AddUShort.
        var bytes = BitConverter.GetBytes(Unsafe.As<GlobalConf.PARAM_ID_TYPE, UInt16>(ref paramId));
        return self.AddRawBytes(bytes);
    }

    public static ICommandByteArrayBuilder AddFwVersionType(this ICommandByteArrayBuilder self, GlobalConf.FW_VERSION_TYPE type)
    {
        if (self is null)
            throw new NullReferenceException();

        var singleByte = Unsafe.As<GlobalConf.FW_VERSION_TYPE, Byte>(ref type);
        return self.AddSingleRawByte(singleByte);
    }

    public static ICommandByteArrayBuilder AddStatus(this ICommandByteArrayBuilder self, GlobalConf.CMD_STATUS status)
    {
        if (self is null)
            throw new NullReferenceException();

        var singleByte = Unsafe.As<GlobalConf.CMD_STATUS, Byte>(ref status);
        return self.AddSingleRawByte(singleByte);
    }

    public static ICommandByteArrayBuilder AddRFModeType(this ICommandByteArrayBuilder self, GlobalConf.RF_MODE_TYPE mode)
    {
        if (self is null)
            throw new NullReferenceException();

        var singleByte = Unsafe.As<GlobalConf.RF_MODE_TYPE, Byte>(ref mode);
        return self.AddSingleRawByte(singleByte);
    }

    /// <summary>
    /// Shares its name with the overload above but takes the NRF id mode enum, so the argument type
    /// selects the overload.
    /// </summary>
    public static ICommandByteArrayBuilder AddRFModeType(this ICommandByteArrayBuilder self, GlobalConf.CMD_NRF_ID_MODE_TYPE mode)
    {
        if (self is null)
            throw new NullReferenceException();

        var singleByte = Unsafe.As<GlobalConf.CMD_NRF_ID_MODE_TYPE, Byte>(ref mode);
        return self.AddSingleRawByte(singleByte);
    }

    public static ICommandByteArrayBuilder AddCmdId(this ICommandByteArrayBuilder self, GlobalConf.CMD_ID_PARAM_RES param)
    {
        if (self is null)
            throw new NullReferenceException();

        var singleByte = Unsafe.As<GlobalConf.CMD_ID_PARAM_RES, Byte>(ref param);
        return self.AddSingleRawByte(singleByte);
    }
}
