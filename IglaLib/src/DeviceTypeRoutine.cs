/*
 * Maps device types to hardware traits, BLE advertising names and addresses, and maps an
 * advertised name back to a device type. DeviceTypeRoutine holds fixed membership lists and a
 * table from type to advertising name. is2CANDevice feeds platformType and both address lookups in
 * DeviceAddresRoutine, so adding a type to that list changes its platform type, CRC address and
 * bootloader description address at once. computeDeviceType uses the advertising-name table as a
 * gate: a name must start with one of its entries before the finer prefix rules are tried.
 * DeviceAddresRoutine returns fixed addresses, checking the two type-M devices before the
 * CAN-count split.
 */
using Author.GlobalConf;

using System;
using System.Collections.Generic;

using static System.String;


namespace IglaLib
{    
    public static class DeviceTypeRoutine
    {
        /// <summary>
        /// The parameter is object, so either a DEVICE_TYPE or a raw number can be passed.
        /// Enum.IsDefined throws if the number is of an integral type other than the enum's
        /// underlying type.
        /// </summary>
        public static bool IsDefined(object value)
        {
            return Enum.IsDefined(typeof(DEVICE_TYPE), value);
        }

        /// <summary>
        /// This is a plain membership test, and any type not listed returns false. It is
        /// independent of AdvertisingNames.
        /// </summary>
        public static bool isDualModeNRF52Device(DEVICE_TYPE t)
        {
            return
                t == DEVICE_TYPE.KLB2 ||
                t == DEVICE_TYPE.IGLA2 ||
                t == DEVICE_TYPE.RAPTOR2 ||
                t == DEVICE_TYPE.IGLA2_PRO ||
                t == DEVICE_TYPE.KLB2_PRO ||
                t == DEVICE_TYPE.AUTOSTART2 ||
                t == DEVICE_TYPE.IGLA2_LOW_COST ||
                t == DEVICE_TYPE.RAPTOR2_LOW_COST ||
                t == DEVICE_TYPE.KLB2_LOW_COST ||
                t == DEVICE_TYPE.IGLA2_SMART_LOW_COST ||
                t == DEVICE_TYPE.RAPTOR2_SMART_LOW_COST ||
                t == DEVICE_TYPE.KLB2_SMART_LOW_COST ||
                t == DEVICE_TYPE.Igla2_300 ||
                t == DEVICE_TYPE.COMFORT2 ||
                t == DEVICE_TYPE.COMFORT2_PRO ||
                t == DEVICE_TYPE.IGLA2_SLAVE ||
                t == DEVICE_TYPE.PELVITIX2_PRO ||
                t == DEVICE_TYPE.IGLA2_100 ||
                t == DEVICE_TYPE.RAPTOR2_120 ||
                t == DEVICE_TYPE.Sgh_L ||
                t == DEVICE_TYPE.Sga_L ||
                t == DEVICE_TYPE.IGLA_X ||
                t == DEVICE_TYPE.UGONA_NET_TAG ||
                t == DEVICE_TYPE.IGLA2_ALARM ||
                t == DEVICE_TYPE.IGLA2_SLVR ||
                t == DEVICE_TYPE.IGLA2_SLVR_PRO ||
                t == DEVICE_TYPE.ZOND ||
                t == DEVICE_TYPE.IGLA2_C;
        }

        /// <summary>
        /// A type with a BLE advertising name carries an NRF (the BLE chip).
        /// </summary>
        public static bool hasNRFOnDevice(this DEVICE_TYPE t) => AdvertisingNames.ContainsKey(t);

        /// <summary>
        /// Membership here decides the result of platformType and both addresses in
        /// DeviceAddresRoutine, except where the type-M check runs first.
        /// </summary>
        public static bool is2CANDevice(DEVICE_TYPE t)
        {
            return
                t == DEVICE_TYPE.IGLA1_PRO ||
                t == DEVICE_TYPE.IGLA2_PRO ||
                t == DEVICE_TYPE.KLB1_PRO ||
                t == DEVICE_TYPE.KLB2_PRO ||
                t == DEVICE_TYPE.AUTOSTART1 ||
                t == DEVICE_TYPE.AUTOSTART2 ||
                t == DEVICE_TYPE.Igla1_300 ||
                t == DEVICE_TYPE.Igla2_300 ||
                t == DEVICE_TYPE.COMFORT2_PRO ||
                t == DEVICE_TYPE.IGLA2_SLAVE ||
                t == DEVICE_TYPE.IGLA2_ALARM ||
                t == DEVICE_TYPE.IGLA_SILVER_SE_PRO ||
                t == DEVICE_TYPE.IGLA2_SLVR_PRO ||
                t == DEVICE_TYPE.IGLA_BASE;
        }

        /// <summary>
        /// The order of checks matters. Two-CAN devices always map to F105_128, even when
        /// PELVITIX2_PRO or mem would select something else. mem is only consulted after the other
        /// checks, and any value other than 64 gives F103_128.
        /// </summary>
        public static StmPlatformType platformType(DEVICE_TYPE deviceType, ushort mem)
        {
            if (DeviceTypeRoutine.is2CANDevice(deviceType)) return StmPlatformType.F105_128;
            else if (deviceType == DEVICE_TYPE.PELVITIX2_PRO) return StmPlatformType.F072_64;
            else if (mem == 64) return StmPlatformType.F103_64;
            else return StmPlatformType.F103_128;
        }

        /// <summary>
        /// This table backs AdvertisingName and hasNRFOnDevice, and computeDeviceType uses it as
        /// its prefix gate, lowercasing both sides before comparing.
        /// </summary>
        private static readonly Dictionary<DEVICE_TYPE, string> AdvertisingNames = new Dictionary<DEVICE_TYPE, string>() {
            { DEVICE_TYPE.IGLA1, "Igla" }, // 0
            { DEVICE_TYPE.KEY_TAG, "Tag" }, // 1
            { DEVICE_TYPE.BR02, "BR02" }, // 2
            { DEVICE_TYPE.RAPTOR1, "Raptor" }, // 3
            { DEVICE_TYPE.KEYLESS, "Keyless" }, // 4
            { DEVICE_TYPE.PELVITIX1, "Pelvitix" }, // 5
            { DEVICE_TYPE.CSDI101_BT_4_1, "CS-DI" }, // 6
            { DEVICE_TYPE.COMFORT1, "COMFORT" }, // 7
            { DEVICE_TYPE.KLB2, "KLB2" }, // 8
            { DEVICE_TYPE.IGLA1_PRO, "IGLA1_PRO" }, // 9
            { DEVICE_TYPE.IGLA2_PRO, "IGLA2_PRO" }, // 10
            { DEVICE_TYPE.KLB1_PRO, "KLB1_PRO" }, // 11
            { DEVICE_TYPE.KLB2_PRO, "KLB2_PRO" }, // 12
            { DEVICE_TYPE.IGLA2, "Igla2" }, // 13
            { DEVICE_TYPE.RAPTOR2, "Raptor2" }, // 14
            { DEVICE_TYPE.AUTOSTART1, "Autostart1" }, // 15
            { DEVICE_TYPE.AUTOSTART2, "Autostart2" }, // 16
            { DEVICE_TYPE.IGLA1_LOW_COST, "Igla1_L" }, // 17
            { DEVICE_TYPE.IGLA2_LOW_COST, "Igla2_L" }, // 18
            { DEVICE_TYPE.RAPTOR1_LOW_COST, "Raptor1_L" }, // 19
            { DEVICE_TYPE.RAPTOR2_LOW_COST, "Raptor2_L" }, // 20
            { DEVICE_TYPE.KLB1_LOW_COST, "KLB1_L" }, // 21
            { DEVICE_TYPE.KLB2_LOW_COST, "KLB2_L" }, // 22
            { DEVICE_TYPE.IGLA1_SMART_LOW_COST, "Igla1_sL" }, // 23
            { DEVICE_TYPE.IGLA2_SMART_LOW_COST, "Igla2_sL" }, // 24
            { DEVICE_TYPE.RAPTOR1_SMART_LOW_COST, "Raptor1_sL" }, // 25
            { DEVICE_TYPE.RAPTOR2_SMART_LOW_COST, "Raptor2_sL" }, // 26
            { DEVICE_TYPE.KLB1_SMART_LOW_COST, "KLB1_sL" }, // 27
            { DEVICE_TYPE.KLB2_SMART_LOW_COST, "KLB2_sL" }, // 28
            { DEVICE_TYPE.Igla1_300, "Igla1_300"}, // 29
            { DEVICE_TYPE.Igla2_300, "Igla2_300"}, // 30
            { DEVICE_TYPE.COMFORT2, "Comfort2" }, // 31
            { DEVICE_TYPE.COMFORT2_PRO, "Comfort2_PRO" }, // 32
            { DEVICE_TYPE.IGLA2_SLAVE, "Igla2_Slave" }, // 33
            { DEVICE_TYPE.IGLA1_100, "Igla1_100"}, // 34
            { DEVICE_TYPE.RAPTOR1_120, "Raptor1_120"}, // 35
            { DEVICE_TYPE.PELVITIX2_PRO, "Pelvitix2"}, // 36
            { DEVICE_TYPE.IGLA2_100, "Igla2_100"}, // 37
            { DEVICE_TYPE.RAPTOR2_120, "Raptor2_120"}, // 38
            { DEVICE_TYPE.Sgh_L, "SGHome"}, // 39
            { DEVICE_TYPE.Sga_L, "SGAuto"}, // 40
            { DEVICE_TYPE.IGLA_SILVER_SE, "IGLA SILVER/SE"}, // 41
            { DEVICE_TYPE.IGLA_X, "Igla-X"}, // 42
            { DEVICE_TYPE.IGLA_X_A, "Igla-XA"}, // 43
            { DEVICE_TYPE.UGONA_NET_TAG, "UGONA.NET"}, // 44
            { DEVICE_TYPE.IGLA2_ALARM, "Igla2_Alarm"}, // 46
            { DEVICE_TYPE.IGLA_SILVER_SE_PRO, "IGLA SILVER/SE PRO"}, // 47
            { DEVICE_TYPE.IGLA1_C, "Igla1_C"}, // 49
            { DEVICE_TYPE.IGLA2_SLVR, "Igla2_Slvr"}, // 51
            { DEVICE_TYPE.IGLA2_SLVR_PRO, "Igla2_Slvr_PRO"}, // 52
            { DEVICE_TYPE.ZOND, "Zond"}, // 53
            { DEVICE_TYPE.IGLA2_C, "Igla2_C"}, // 58
            { DEVICE_TYPE.IGLA_M, "IGLA-M"}, // 54
            { DEVICE_TYPE.IGLA_BASE, "IGLA Base"}, // 55
            { DEVICE_TYPE.TS100, "TS 100"}, // 57
        };

        private static string TagNameAuthor = "Author Tag";
        /// <summary>
        /// The text of TagNameUgonaNet begins with UGONA_NET_TAG's advertising name, so
        /// computeDeviceType maps it back to that type.
        /// </summary>
        private static string TagNameUgonaNet = "UGONA.NET Tag";

        /// <summary>
        /// For a type with no entry, TryGetValue overwrites the empty initial value with null, so
        /// callers get null rather than an empty string.
        /// </summary>
        public static string AdvertisingName(DEVICE_TYPE device)
        {
            string name = string.Empty;
            AdvertisingNames.TryGetValue(device, out name);
            return name;
        }

        /// <summary>
        /// UGONA_NET_TAG gets TagNameUgonaNet; every other value, defined or not, gets
        /// TagNameAuthor.
        /// </summary>
        public static string TagAdvertisingName(DEVICE_TYPE baseDeviceType)
        {
            if (baseDeviceType == DEVICE_TYPE.UGONA_NET_TAG) return TagNameUgonaNet;
            else return TagNameAuthor;
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower, and a null name throws. Once n starts with
        /// any table name, ok becomes true. The specific type then comes from the prefix rules
        /// below, which test n rather than the matched entry; item.Key is only the fallback. With
        /// no match, ok is false and IGLA1 is returned, so callers must check ok to tell this apart
        /// from a real IGLA1.
        /// </summary>
        public static DEVICE_TYPE computeDeviceType(string name, bool computeDeviceTypeForDescriptor, out bool ok)
        {
            var n = name.ToLower();

            foreach (var item in AdvertisingNames)
            {
                if (n.StartsWith(item.Value.ToLower()))
                {
                    ok = true;

                    // In this branch, longer prefixes are tested before the shorter ones they
                    // begin with: igla1_slvr_pro before igla1_slvr before igla1_sl, igla-xa before
                    // igla-x, and bare igla2 last. Reordering them would let the shorter test win.
                    // An igla name that fits none of them yields IGLA1, not the matched table key.
                    if (n.StartsWith("igla"))
                    {
                        if (n.StartsWith("igla2_slave")) return DEVICE_TYPE.IGLA2_SLAVE;
                        if (n.StartsWith("igla2_alarm")) return DEVICE_TYPE.IGLA2_ALARM;
                        if (n.StartsWith("igla_pro1")) return DEVICE_TYPE.IGLA1_PRO;
                        if (n.StartsWith("igla1_pro")) return DEVICE_TYPE.IGLA1_PRO;
                        if (n.StartsWith("igla_pro2")) return DEVICE_TYPE.IGLA2_PRO;
                        if (n.StartsWith("igla2_pro")) return DEVICE_TYPE.IGLA2_PRO;
                        // With computeDeviceTypeForDescriptor set, second-generation names fold
                        // into the matching first-generation type. This happens here, on the
                        // slvr and _c lines below, and for raptor2_120/raptor2_100.
                        if (n.StartsWith("igla1_100") || (n.StartsWith("igla2_100") & computeDeviceTypeForDescriptor)) return DEVICE_TYPE.IGLA1_100;
                        // Example: "Igla2_100" gives IGLA1_100 on the line above when
                        // computeDeviceTypeForDescriptor is true, and reaches this line, giving
                        // IGLA2_100, only when it is false.
                        if (n.StartsWith("igla2_100")) return DEVICE_TYPE.IGLA2_100;
                        if (n.StartsWith("igla1_300")) return DEVICE_TYPE.Igla1_300;
                        if (n.StartsWith("igla2_300")) return DEVICE_TYPE.Igla2_300;
                        if (n.StartsWith("igla1_l")) return DEVICE_TYPE.IGLA1_LOW_COST;
                        if (n.StartsWith("igla1_slvr_pro") || (n.StartsWith("igla2_slvr_pro") & computeDeviceTypeForDescriptor)) return DEVICE_TYPE.IGLA_SILVER_SE_PRO;
                        if (n.StartsWith("igla1_slvr") || (n.StartsWith("igla2_slvr") & computeDeviceTypeForDescriptor)) return DEVICE_TYPE.IGLA_SILVER_SE;
                        if (n.StartsWith("igla2_slvr_pro")) return DEVICE_TYPE.IGLA2_SLVR_PRO;
                        if (n.StartsWith("igla2_slvr")) return DEVICE_TYPE.IGLA2_SLVR;
                        if (n.StartsWith("igla1_sl")) return DEVICE_TYPE.IGLA1_SMART_LOW_COST;
                        if (n.StartsWith("igla1_c") || (n.StartsWith("igla2_c") & computeDeviceTypeForDescriptor)) return DEVICE_TYPE.IGLA1_C;
                        if (n.StartsWith("igla2_l")) return DEVICE_TYPE.IGLA2;
                        if (n.StartsWith("igla2_sl")) return DEVICE_TYPE.IGLA2_SMART_LOW_COST;
                        if (n.StartsWith("igla2_c")) return DEVICE_TYPE.IGLA2_C;
                        if (n.StartsWith("igla2")) return DEVICE_TYPE.IGLA2;
                        if (n.StartsWith("igla-xa")) return DEVICE_TYPE.IGLA_X_A;
                        if (n.StartsWith("igla-x")) return DEVICE_TYPE.IGLA_X;
                        else return DEVICE_TYPE.IGLA1;
                    }
                    else if (n.StartsWith("raptor"))
                    {
                        // The _120 and _100 spellings both map to the _120 types.
                        if (n.StartsWith("raptor1_120") || n.StartsWith("raptor1_100")) return DEVICE_TYPE.RAPTOR1_120;
                        if (n.StartsWith("raptor2_120") || n.StartsWith("raptor2_100")) return computeDeviceTypeForDescriptor ? DEVICE_TYPE.RAPTOR1_120 : DEVICE_TYPE.RAPTOR2_120;
                        if (n.StartsWith("raptor1_l")) return DEVICE_TYPE.RAPTOR1_LOW_COST;
                        if (n.StartsWith("raptor1_sl")) return DEVICE_TYPE.RAPTOR1_SMART_LOW_COST;
                        if (n.StartsWith("raptor2_l")) return DEVICE_TYPE.RAPTOR2;
                        if (n.StartsWith("raptor2_sl")) return DEVICE_TYPE.RAPTOR2_SMART_LOW_COST;
                        // This test comes after the raptor2_ variants because it is their prefix.
                        if (n.StartsWith("raptor2")) return DEVICE_TYPE.RAPTOR2;
                        return DEVICE_TYPE.RAPTOR1;
                    }
                    else if (n.StartsWith("klb2"))
                    {
                        if (n.StartsWith("klb2_pro")) return DEVICE_TYPE.KLB2_PRO;
                        if (n.StartsWith("klb2_l")) return DEVICE_TYPE.KLB2;
                        if (n.StartsWith("klb2_sl")) return DEVICE_TYPE.KLB2_SMART_LOW_COST;
                        return DEVICE_TYPE.KLB2;
                    }
                    else if (n.StartsWith("klb_pro1")) return DEVICE_TYPE.KLB1_PRO;
                    else if (n.StartsWith("klb_pro2")) return DEVICE_TYPE.KLB2_PRO;
                    else if (n.StartsWith("pelvitix"))
                    {
                        if (n.StartsWith("pelvitix2")) return DEVICE_TYPE.PELVITIX2_PRO;
                        return DEVICE_TYPE.PELVITIX1;
                    }
                    else if (n.StartsWith("ugona.net"))
                    {
                        return DEVICE_TYPE.UGONA_NET_TAG;
                    }
                    else if (n.StartsWith("zond"))
                    {
                        return DEVICE_TYPE.ZOND;
                    }
                    else if (n.StartsWith("ts100"))
                    {
                        return DEVICE_TYPE.TS100;
                    }
                    else if (computeDeviceTypeForDescriptor)
                    {
                        if (n.StartsWith("comfort"))
                        {
                            if (n.StartsWith("comfort2_pro")) return DEVICE_TYPE.COMFORT2_PRO;
                            return DEVICE_TYPE.COMFORT1;
                        }
                        else if (n.StartsWith("autostart"))
                        {
                            return DEVICE_TYPE.AUTOSTART1;
                        }
                    }
                    else
                    {
                        if (n.StartsWith("comfort"))
                        {
                            if (n.StartsWith("comfort2_pro")) return DEVICE_TYPE.COMFORT2_PRO;
                            if (n.StartsWith("comfort2")) return DEVICE_TYPE.COMFORT2;
                            return DEVICE_TYPE.COMFORT1;
                        }
                        else if (n.StartsWith("autostart"))
                        {
                            if (n.StartsWith("autostart2")) return DEVICE_TYPE.AUTOSTART2;
                            return DEVICE_TYPE.AUTOSTART1;
                        }
                    }

                    // This is reached for names with no dedicated rule, such as those starting
                    // with "keyless" or "br02", and returns the type of the table entry that
                    // matched.
                    return item.Key;
                }
            }

            ok = false;
            return DEVICE_TYPE.IGLA1;
        }
    }



    /// <summary>
    /// В состав прошивки на двух CAN устройствах входят 2 прошивки,
    /// поэтому адреса отличаются
    /// </summary>
    public static class DeviceAddresRoutine
    {
        /// <summary>
        /// These fields are public static and not readonly, so any code can reassign them, and
        /// every lookup below reads the current value.
        /// </summary>
        public static uint CRCAddressSingeCanDevices =       0x8003000U;
        public static uint CRCAddressDoubleCanDevices =      0x8002800U;

        public static uint CRCAddressTypeMDevices =          0x8004000U;

        public static uint BootloaderDescriptionAddressSigneCanDevice = 0x8002C00U;
        public static uint BootloaderDescriptionAddressDoubleCanDevices = 0x8002000U;

        public static uint BootloaderDescriptionAddressTypeMDevice = 0x8002000U;

        /// <summary>
        /// IGLA_M and IGLA_BASE are checked first. IGLA_BASE is also a two-CAN device, so in the
        /// opposite order it would get the double-CAN CRC address.
        /// </summary>
        public static uint CRCAddress(DEVICE_TYPE t)
        {
            if (t == Author.GlobalConf.DEVICE_TYPE.IGLA_M ||
                t == Author.GlobalConf.DEVICE_TYPE.IGLA_BASE)
                return DeviceAddresRoutine.CRCAddressTypeMDevices;

            return DeviceTypeRoutine.is2CANDevice(t) ?
                     DeviceAddresRoutine.CRCAddressDoubleCanDevices :
                     DeviceAddresRoutine.CRCAddressSingeCanDevices;
        }

        /// <summary>
        /// This uses the same precedence as CRCAddress: the type-M case runs before the CAN split,
        /// which the bool overload then decides.
        /// </summary>
        public static uint BootloaderDescriptionAddress(DEVICE_TYPE t)
        {
            if (t == Author.GlobalConf.DEVICE_TYPE.IGLA_M ||
                t == Author.GlobalConf.DEVICE_TYPE.IGLA_BASE)
                return DeviceAddresRoutine.BootloaderDescriptionAddressTypeMDevice;

            return BootloaderDescriptionAddress(DeviceTypeRoutine.is2CANDevice(t));
        }

        public static uint BootloaderDescriptionAddress(bool is2CANDevice)
        {
            return is2CANDevice ?
                    DeviceAddresRoutine.BootloaderDescriptionAddressDoubleCanDevices :
                    DeviceAddresRoutine.BootloaderDescriptionAddressSigneCanDevice;
        }
    }
}
