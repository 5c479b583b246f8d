/*
 * Maps a firmware target to the protocol codes used to ask it for its version. Both methods treat
 * the STM32 bootloader and application targets the same way: server SCT_STM_SERVER and client
 * CCT_PC. The nRF52840 application gives SCT_NRF_CLIENT and CCT_STM_NRF_MAIN.
 */
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.Utils
{
    internal static class GetVersionDestinationSelector
    {
        public static Author.GlobalConf.SERVER_CODE_TYPE ServerCodeTypeByTarget(Author.GlobalConf.FW_VERSION_TYPE target)
        {
            if (target == Author.GlobalConf.FW_VERSION_TYPE.FVT_STM32_BOOTLOADER || target == Author.GlobalConf.FW_VERSION_TYPE.FVT_STM32_APPLICATION)
                return Author.GlobalConf.SERVER_CODE_TYPE.SCT_STM_SERVER;

            if (target == Author.GlobalConf.FW_VERSION_TYPE.FVT_NRF52840_APPLICATION)
                return Author.GlobalConf.SERVER_CODE_TYPE.SCT_NRF_CLIENT;

            // Any other FW_VERSION_TYPE value throws ArgumentException, so new targets must be
            // added here and in ClientCodeTypeByTarget.
            throw new ArgumentException("Unexpected target");
        }

        public static Author.GlobalConf.CLIENT_CODE_TYPE ClientCodeTypeByTarget(Author.GlobalConf.FW_VERSION_TYPE target)
        {
            if (target == Author.GlobalConf.FW_VERSION_TYPE.FVT_STM32_BOOTLOADER || target == Author.GlobalConf.FW_VERSION_TYPE.FVT_STM32_APPLICATION)
                return Author.GlobalConf.CLIENT_CODE_TYPE.CCT_PC;

            if (target == Author.GlobalConf.FW_VERSION_TYPE.FVT_NRF52840_APPLICATION)
                return Author.GlobalConf.CLIENT_CODE_TYPE.CCT_STM_NRF_MAIN;

            throw new ArgumentException("Unexpected target");
        }
    }
}
