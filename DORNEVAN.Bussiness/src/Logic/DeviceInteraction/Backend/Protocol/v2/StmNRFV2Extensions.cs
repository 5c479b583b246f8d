/*
 * Checks the header of a version 2 reply piece by piece. It tests whether the command code falls
 * in the reply range and whether the client and server bytes are among the accepted values. It
 * also tests whether the reply is long enough to hold the six-byte header.
 */
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.v2;

public static class StmNRFV2Extensions
{
    public const Int32 RequestMinimalHeader = 6; //  C(1)    S(1)    CMD(1)  GROUP(1)    ID(2)    ... => 6
    public const Int32 ResponseMinimalHeader = 6; //  S(1)    C(1)   CMD(1)  STAT(1)     ID(2)    ... => 6


    public static Boolean IsValidHeaderResponseForCmdCode(GlobalConf.COMMAND_CODE_TYPE value)
    {
        // Only the high nibble matters: 0xB3 gives true and 0xA3 gives false.
        return ((Byte) value & 0xF0) == 0xB0;
    }        

    public static Boolean IsValidHeaderResponseForClientByte(GlobalConf.CLIENT_CODE_TYPE value)
    {
        // Only PC, IGLA and GSM_GPRS are accepted; every other value, listed or not, gives false.
        return value switch
        {
            GlobalConf.CLIENT_CODE_TYPE.PC                      => true,
            GlobalConf.CLIENT_CODE_TYPE.IGLA                    => true,
            GlobalConf.CLIENT_CODE_TYPE.GSM_GPRS                => true,
            GlobalConf.CLIENT_CODE_TYPE.CLOUD                   => false,
            GlobalConf.CLIENT_CODE_TYPE.VTM03                   => false,
            GlobalConf.CLIENT_CODE_TYPE.BROADCAST               => false,
            GlobalConf.CLIENT_CODE_TYPE.IGLA_ETH                => false,
            _ => false
        };
    }

    public static Boolean IsValidHeaderResponseForServerByte(GlobalConf.SERVER_CODE_TYPE value)
    {
        // Only STM and NRF are accepted as server bytes.
        return value switch
        {
            GlobalConf.SERVER_CODE_TYPE.STM        => true,
            GlobalConf.SERVER_CODE_TYPE.NRF        => true,
            GlobalConf.SERVER_CODE_TYPE.IMAGE1        => false,
            GlobalConf.SERVER_CODE_TYPE.IMAGE2       => false,
            GlobalConf.SERVER_CODE_TYPE.FLASH       => false,
            GlobalConf.SERVER_CODE_TYPE.BCKP_REG       => false,
            GlobalConf.SERVER_CODE_TYPE.SRV_EX       => false,
            _ => false
        };
    }

    public static Boolean IsValidHeaderResponseLengthFromSpan(ReadOnlySpan<byte> bytes)
    {
        // Example: a 5-byte reply fails, while a 6-byte reply with only a header passes.
        return bytes.Length >= ResponseMinimalHeader;
    }
}
