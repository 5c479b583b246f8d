/*
 * Recognises the GATT service and characteristic identifiers this transport works with, given as
 * raw 2- or 16-byte arrays. The public arrays hold reference values. Two predicates decide whether
 * a discovered service or characteristic is kept, and two mappers turn the same bytes into
 * ServiceType or CharacteristicType. Every method compares literal bytes and does not read the
 * arrays. Each predicate accepts exactly the inputs its mapper turns into a known type, so the two
 * members of each pair must be changed together.
 */
namespace DORNEVAN.Transport.RF.Bluegiga
{
    internal static class ServiceUuid
    {
        /// <summary>
        /// These three values share fifteen bytes and differ only at index 12 (0x01, 0x02, 0x03).
        /// readonly fixes only the reference, so the bytes are shared by every caller and should be
        /// treated as read-only.
        /// </summary>
        public static readonly byte[] NordicServiceUuid = new byte[16] { 0x9E, 0xCA, 0xDC, 0x24, 0x0E, 0xE5, 0xA9, 0xE0, 0x93, 0xF3, 0xA3, 0xB5, 0x01, 0x00, 0x40, 0x6E };
        public static readonly byte[] TxCharacteristicUuid = new byte[16] { 0x9E, 0xCA, 0xDC, 0x24, 0x0E, 0xE5, 0xA9, 0xE0, 0x93, 0xF3, 0xA3, 0xB5, 0x02, 0x00, 0x40, 0x6E };
        /// <summary>
        /// The mapper below crosses these names: the bytes stored here (index 12 = 0x03) map to
        /// CharacteristicType.Tx, and those in TxCharacteristicUuid (index 12 = 0x02) map to Rx.
        /// </summary>
        public static readonly byte[] RxCharacteristicUuid = new byte[16] { 0x9E, 0xCA, 0xDC, 0x24, 0x0E, 0xE5, 0xA9, 0xE0, 0x93, 0xF3, 0xA3, 0xB5, 0x03, 0x00, 0x40, 0x6E };

        /// <summary>
        /// The methods below match two-byte values in this same order. An input of length 16 never
        /// matches these, even when it stands for the same identifier.
        /// </summary>
        public static readonly byte[] DeviceInformationServiceUuid = new byte[2] { 0x0A, 0x18 };
        public static readonly byte[] SerialNumberCharacteristicUuid = new byte[2] { 0x25, 0x2A };
        public static readonly byte[] SoftwareVersionCharacteristicUuid = new byte[2] { 0x26, 0x2A };
        public static readonly byte[] SoftwareRevisionCharacteristicUuid = new byte[2] { 0x28, 0x2A };

        public static readonly byte[] DfuServiceUuid = new byte[2] { 0x59, 0xFE };
        /// <summary>
        /// These three 16-byte values differ only at index 3 (0x03, 0x01, 0x02).
        /// AcceptableCharacteristic and UuidToCharacteristicType compare them in the reverse order,
        /// starting with 0x50 and ending with 0x8E, so one of these arrays matches those methods
        /// only after its bytes are reversed.
        /// </summary>
        public static readonly byte[] ButtonlessDfuCharacteristicUuid = new byte[16] { 0x8E, 0xC9, 0x00, 0x03, 0xF3, 0x15, 0x4F, 0x60, 0x9F, 0xB8, 0x83, 0x88, 0x30, 0xDA, 0xEA, 0x50 };
        public static readonly byte[] SecureDFUControlPointCharacteristicUuid = new byte[16] { 0x8E, 0xC9, 0x00, 0x01, 0xF3, 0x15, 0x4F, 0x60, 0x9F, 0xB8, 0x83, 0x88, 0x30, 0xDA, 0xEA, 0x50 };
        public static readonly byte[] SecureDFUPacketCharacteristicUuid = new byte[16] { 0x8E, 0xC9, 0x00, 0x02, 0xF3, 0x15, 0x4F, 0x60, 0x9F, 0xB8, 0x83, 0x88, 0x30, 0xDA, 0xEA, 0x50 };

        /// <summary>
        /// Returns true for exactly three inputs: the 2-byte values of DeviceInformationServiceUuid
        /// and DfuServiceUuid, and the 16-byte NordicServiceUuid value. Null, any other length and
        /// any other bytes give false.
        /// </summary>
        public static bool AcceptableService(byte[] uuid)
        {
            if (uuid == null) return false;

            // The length picks which table is compared. An empty array, or any length other than 2
            // or 16, takes the default branch, so no index is read out of range.
            switch (uuid.Length)
            {
                case 2:
                    if (uuid[0] == 0x0A && uuid[1] == 0x18) return true;
                    if (uuid[0] == 0x59 && uuid[1] == 0xFE) return true;
                    break;

                case 16:
                    // Each && chain stops at the first differing byte. For example, the
                    // TxCharacteristicUuid bytes differ at index 12 (0x02), so they fall through
                    // to false.
                    if (uuid[0] == 0x9E && uuid[1] == 0xCA && uuid[2] == 0xDC && uuid[3] == 0x24 && uuid[4] == 0x0E && uuid[5] == 0xE5 && uuid[6] == 0xA9 && uuid[7] == 0xE0 && uuid[8] == 0x93 && uuid[9] == 0xF3 && uuid[10] == 0xA3 && uuid[11] == 0xB5 && uuid[12] == 0x01 && uuid[13] == 0x00 && uuid[14] == 0x40 && uuid[15] == 0x6E) return true;
                    break;

                default:
                    return false;
            }
            // Reached when the length matched but no entry did.
            return false;
        }

        /// <summary>
        /// Accepts three 2-byte values and eleven 16-byte values, the same set
        /// UuidToCharacteristicType maps to a known type. The 16-byte values are three DFU
        /// characteristics, six sharing the 0x49 0x42 prefix, and the two Nordic values with index
        /// 12 of 0x02 or 0x03. The NordicServiceUuid bytes (index 12 = 0x01) name a service, so
        /// they return false here.
        /// </summary>
        public static bool AcceptableCharacteristic(byte[] uuid)
        {
            if (uuid == null) return false;

            switch (uuid.Length)
            {
                case 2:
                    if (uuid[0] == 0x25 && uuid[1] == 0x2A) return true;
                    if (uuid[0] == 0x26 && uuid[1] == 0x2A) return true;
                    if (uuid[0] == 0x28 && uuid[1] == 0x2A) return true;
                    break;

                case 16:
                    // These three differ only at index 12 (0x03, 0x02, 0x01) and are the reversed
                    // forms of the DFU characteristic fields.
                    if (uuid[0] == 0x50 && uuid[1] == 0xEA && uuid[2] == 0xDA && uuid[3] == 0x30 && uuid[4] == 0x88 && uuid[5] == 0x83 && uuid[6] == 0xB8 && uuid[7] == 0x9F && uuid[8] == 0x60 && uuid[9] == 0x4F && uuid[10] == 0x15 && uuid[11] == 0xF3 && uuid[12] == 0x03 && uuid[13] == 0x00 && uuid[14] == 0xC9 && uuid[15] == 0x8E) return true;
                    if (uuid[0] == 0x50 && uuid[1] == 0xEA && uuid[2] == 0xDA && uuid[3] == 0x30 && uuid[4] == 0x88 && uuid[5] == 0x83 && uuid[6] == 0xB8 && uuid[7] == 0x9F && uuid[8] == 0x60 && uuid[9] == 0x4F && uuid[10] == 0x15 && uuid[11] == 0xF3 && uuid[12] == 0x02 && uuid[13] == 0x00 && uuid[14] == 0xC9 && uuid[15] == 0x8E) return true;
                    if (uuid[0] == 0x50 && uuid[1] == 0xEA && uuid[2] == 0xDA && uuid[3] == 0x30 && uuid[4] == 0x88 && uuid[5] == 0x83 && uuid[6] == 0xB8 && uuid[7] == 0x9F && uuid[8] == 0x60 && uuid[9] == 0x4F && uuid[10] == 0x15 && uuid[11] == 0xF3 && uuid[12] == 0x01 && uuid[13] == 0x00 && uuid[14] == 0xC9 && uuid[15] == 0x8E) return true;
                    // These six differ only at indices 12 and 14. With index 12 = 0x02, index 14
                    // is 0x45, 0x47 or 0x46; index 12 values 0x03 to 0x05 appear only with 0x46.
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x02 && uuid[13] == 0x00 && uuid[14] == 0x45 && uuid[15] == 0x6C) return true;
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x02 && uuid[13] == 0x00 && uuid[14] == 0x47 && uuid[15] == 0x6C) return true;
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x02 && uuid[13] == 0x00 && uuid[14] == 0x46 && uuid[15] == 0x6C) return true;
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x03 && uuid[13] == 0x00 && uuid[14] == 0x46 && uuid[15] == 0x6C) return true;
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x04 && uuid[13] == 0x00 && uuid[14] == 0x46 && uuid[15] == 0x6C) return true;
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x05 && uuid[13] == 0x00 && uuid[14] == 0x46 && uuid[15] == 0x6C) return true;
                    // Only index 12 values 0x02 and 0x03 of this prefix are characteristics; 0x01
                    // is the service and is rejected.
                    if (uuid[0] == 0x9E && uuid[1] == 0xCA && uuid[2] == 0xDC && uuid[3] == 0x24 && uuid[4] == 0x0E && uuid[5] == 0xE5 && uuid[6] == 0xA9 && uuid[7] == 0xE0 && uuid[8] == 0x93 && uuid[9] == 0xF3 && uuid[10] == 0xA3 && uuid[11] == 0xB5 && uuid[12] == 0x02 && uuid[13] == 0x00 && uuid[14] == 0x40 && uuid[15] == 0x6E) return true;
                    if (uuid[0] == 0x9E && uuid[1] == 0xCA && uuid[2] == 0xDC && uuid[3] == 0x24 && uuid[4] == 0x0E && uuid[5] == 0xE5 && uuid[6] == 0xA9 && uuid[7] == 0xE0 && uuid[8] == 0x93 && uuid[9] == 0xF3 && uuid[10] == 0xA3 && uuid[11] == 0xB5 && uuid[12] == 0x03 && uuid[13] == 0x00 && uuid[14] == 0x40 && uuid[15] == 0x6E) return true;
                    break;

                default:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Mirrors AcceptableService. The same three byte sequences give DeviceInformation, DFU and
        /// NordicUART. Every other input, including null and any length other than 2 or 16, gives
        /// ServiceType.Unknown and never throws.
        /// </summary>
        public static ServiceType UuidToServiceType(byte[] uuid)
        {
            if (uuid == null) return ServiceType.Unknown;

            switch (uuid.Length)
            {
                case 2:
                    if (uuid[0] == 0x0A && uuid[1] == 0x18) return ServiceType.DeviceInformation;
                    if (uuid[0] == 0x59 && uuid[1] == 0xFE) return ServiceType.DFU;
                    break;

                case 16:
                    // Only index 12 = 0x01 counts as the service; the 0x02 and 0x03 variants of
                    // this prefix fall through to Unknown.
                    if (uuid[0] == 0x9E && uuid[1] == 0xCA && uuid[2] == 0xDC && uuid[3] == 0x24 && uuid[4] == 0x0E && uuid[5] == 0xE5 && uuid[6] == 0xA9 && uuid[7] == 0xE0 && uuid[8] == 0x93 && uuid[9] == 0xF3 && uuid[10] == 0xA3 && uuid[11] == 0xB5 && uuid[12] == 0x01 && uuid[13] == 0x00 && uuid[14] == 0x40 && uuid[15] == 0x6E) return ServiceType.NordicUART;
                    break;

                default:
                    break;
            }
            return ServiceType.Unknown;
        }

        /// <summary>
        /// The order of the checks does not change the result. Each 16-byte entry differs from
        /// every other in at least one byte (index 0, 12 or 14), so at most one entry can match.
        /// </summary>
        public static CharacteristicType UuidToCharacteristicType(byte[] uuid)
        {
            if (uuid == null) return CharacteristicType.Unknown;

            switch (uuid.Length)
            {
                case 2:
                    if (uuid[0] == 0x25 && uuid[1] == 0x2A) return CharacteristicType.SerialNumber;
                    if (uuid[0] == 0x26 && uuid[1] == 0x2A) return CharacteristicType.SoftVersion;
                    if (uuid[0] == 0x28 && uuid[1] == 0x2A) return CharacteristicType.SoftRevision;
                    break;

                case 16:
                    // Example: the 0x50 … 0xF3 prefix followed by 0x03 0x00 0xC9 0x8E gives
                    // ButtonlessDfu; the same prefix with 0x01 at index 12 gives
                    // SecureDfuControlPoint.
                    if (uuid[0] == 0x50 && uuid[1] == 0xEA && uuid[2] == 0xDA && uuid[3] == 0x30 && uuid[4] == 0x88 && uuid[5] == 0x83 && uuid[6] == 0xB8 && uuid[7] == 0x9F && uuid[8] == 0x60 && uuid[9] == 0x4F && uuid[10] == 0x15 && uuid[11] == 0xF3 && uuid[12] == 0x03 && uuid[13] == 0x00 && uuid[14] == 0xC9 && uuid[15] == 0x8E) return CharacteristicType.ButtonlessDfu;
                    if (uuid[0] == 0x50 && uuid[1] == 0xEA && uuid[2] == 0xDA && uuid[3] == 0x30 && uuid[4] == 0x88 && uuid[5] == 0x83 && uuid[6] == 0xB8 && uuid[7] == 0x9F && uuid[8] == 0x60 && uuid[9] == 0x4F && uuid[10] == 0x15 && uuid[11] == 0xF3 && uuid[12] == 0x02 && uuid[13] == 0x00 && uuid[14] == 0xC9 && uuid[15] == 0x8E) return CharacteristicType.SecureDfuPacket;
                    if (uuid[0] == 0x50 && uuid[1] == 0xEA && uuid[2] == 0xDA && uuid[3] == 0x30 && uuid[4] == 0x88 && uuid[5] == 0x83 && uuid[6] == 0xB8 && uuid[7] == 0x9F && uuid[8] == 0x60 && uuid[9] == 0x4F && uuid[10] == 0x15 && uuid[11] == 0xF3 && uuid[12] == 0x01 && uuid[13] == 0x00 && uuid[14] == 0xC9 && uuid[15] == 0x8E) return CharacteristicType.SecureDfuControlPoint;
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x02 && uuid[13] == 0x00 && uuid[14] == 0x45 && uuid[15] == 0x6C) return CharacteristicType.Sls;
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x02 && uuid[13] == 0x00 && uuid[14] == 0x47 && uuid[15] == 0x6C) return CharacteristicType.Bls;
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x02 && uuid[13] == 0x00 && uuid[14] == 0x46 && uuid[15] == 0x6C) return CharacteristicType.TisNumber;
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x03 && uuid[13] == 0x00 && uuid[14] == 0x46 && uuid[15] == 0x6C) return CharacteristicType.TisRssi;
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x04 && uuid[13] == 0x00 && uuid[14] == 0x46 && uuid[15] == 0x6C) return CharacteristicType.TisBattery;
                    if (uuid[0] == 0x49 && uuid[1] == 0x42 && uuid[2] == 0x02 && uuid[3] == 0x88 && uuid[4] == 0xD6 && uuid[5] == 0x95 && uuid[6] == 0x68 && uuid[7] == 0xB6 && uuid[8] == 0xA4 && uuid[9] == 0x4E && uuid[10] == 0x38 && uuid[11] == 0x7D && uuid[12] == 0x05 && uuid[13] == 0x00 && uuid[14] == 0x46 && uuid[15] == 0x6C) return CharacteristicType.TisTagType;
                    // Index 12 = 0x03 gives Tx and 0x02 gives Rx, which are the bytes of
                    // RxCharacteristicUuid and TxCharacteristicUuid respectively.
                    if (uuid[0] == 0x9E && uuid[1] == 0xCA && uuid[2] == 0xDC && uuid[3] == 0x24 && uuid[4] == 0x0E && uuid[5] == 0xE5 && uuid[6] == 0xA9 && uuid[7] == 0xE0 && uuid[8] == 0x93 && uuid[9] == 0xF3 && uuid[10] == 0xA3 && uuid[11] == 0xB5 && uuid[12] == 0x03 && uuid[13] == 0x00 && uuid[14] == 0x40 && uuid[15] == 0x6E) return CharacteristicType.Tx;
                    if (uuid[0] == 0x9E && uuid[1] == 0xCA && uuid[2] == 0xDC && uuid[3] == 0x24 && uuid[4] == 0x0E && uuid[5] == 0xE5 && uuid[6] == 0xA9 && uuid[7] == 0xE0 && uuid[8] == 0x93 && uuid[9] == 0xF3 && uuid[10] == 0xA3 && uuid[11] == 0xB5 && uuid[12] == 0x02 && uuid[13] == 0x00 && uuid[14] == 0x40 && uuid[15] == 0x6E) return CharacteristicType.Rx;
                    break;

                default:
                    break;
            }
            // Reached for null-free inputs whose length or bytes match no entry, so the caller
            // gets Unknown instead of an exception.
            return CharacteristicType.Unknown;
        }
    }
}
