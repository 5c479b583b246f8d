/*
 * Builds an in-memory flash image from parsed Intel HEX records. The static factory walks the
 * records once, resolving extended linear addresses into absolute data-record addresses and
 * tracking the lowest start address, highest end address, run address and CRC record. The
 * resulting data records can then be split or merged into new record sizes, flattened into a byte
 * array covering an address window, read or patched in place by slices, and checksummed. Each
 * operation except the max-block compaction and a zero-size slice requires ValidRecordsList, which
 * the factory clears when any data record's actual length differs from its declared length.
 * Instances come only from the factory, since the constructor is private.
 */
using System.Linq;
using System.Collections.Generic;
using HexLib.CRC;

namespace HexLib.Binary {
    public class IntelHexBinaries {
        #region Properties
        /// <summary>
        /// Lista de registros del archivo Hex
        /// </summary>
        public List<IntelHexBinaryDataRecord> Records { get; private set; }

        /// <summary>
        /// False once any data record read by the factory had a data array whose length differs
        /// from its declared length; operations that rely on declared lengths throw while it is
        /// false.
        /// </summary>
        public bool ValidRecordsList { get; private set; }
        /// <summary>
        /// Dirección base del punto de entrada o inicio del archivo Hex
        /// </summary>
        public uint StartAddress { get; private set; }

        /// <summary>
        /// Dirección final del archivo
        /// </summary>
        public uint EndAddress { get; private set; }

        /// <summary>
        /// Indica si existe el registro de punto de entrada del programa hex
        /// </summary>
        public bool RunAddressDefined { get; private set; }

        /// <summary>
        /// Address del punto de entrada del programa
        /// </summary>
        public uint RunAddress { get; private set; }

        /// <summary>
        /// Indica si existe el registro de CRC
        /// </summary>
        public bool CRCDefined { get; private set; }

        /// <summary>
        /// Indica si ha sido calculado el CRC
        /// </summary>
        public bool CRCCalculated { get; private set; }

        /// <summary>
        /// CRC del programa
        /// </summary>
        public ushort CRC { get; private set; }
        #endregion

        #region Other properties
        /// <summary>
        /// Obtiene el tamaño utilizado por el firmware
        /// </summary>
        public int FirmwareSize => (int)(EndAddress - StartAddress) + 1;
        #endregion

        #region Static methods
        /// <summary>
        /// Hands the parser's record list to FromIntelHexRecordsList, so it returns null in the
        /// same case.
        /// </summary>
        public static IntelHexBinaries FromIntelHexParser(IntelHexParser parser) {
            return FromIntelHexRecordsList(parser.Records);
        }

        /// <summary>
        /// Records are processed in order, so an extended linear address record affects only the
        /// data records after it. Returns null when no end-of-file record is reached, and records
        /// after the end-of-file record are never read.
        /// </summary>
        public static IntelHexBinaries FromIntelHexRecordsList(List<IntelHexRecord> records) {
            IntelHexBinaries instance = new IntelHexBinaries();
            // Upper 16 address bits set by the latest extended linear address record; zero until
            // one appears.
            uint baseAddress = 0;
            foreach (IntelHexRecord rc in records) {
                if (rc is IntelHexDataRecord dt) {
                    // A length mismatch does not stop loading: the record is still kept as read,
                    // and only the flag is cleared.
                    if (!dt.ValidDataLength)
                        instance.ValidRecordsList = false;
                    // Example: after an extended linear address of 0x0800, a data record at 0x0010
                    // gets absolute address 0x08000010.
                    IntelHexBinaryDataRecord iRec = new IntelHexBinaryDataRecord(baseAddress + dt.Address, dt.DeclaredDataLength, dt.Data);
                    instance.Records.Add(iRec);
                    if (iRec.Address < instance.StartAddress)
                        instance.StartAddress = iRec.Address;
                    // Inclusive last address, taken from the declared length: 16 bytes at 0x1000
                    // end at 0x100F.
                    uint tAddr = iRec.Address + iRec.DeclaredDataLength - 1;
                    if (tAddr > instance.EndAddress)
                        instance.EndAddress = tAddr;
                    continue;
                }
                if (rc is IntelHexExtendedLinearAddressRecord eLar) {
                    // The high word moves into bits 16 to 31, and the low word of the base stays
                    // zero.
                    baseAddress = (uint)eLar.AddressHiWord << 16;
                    continue;
                }
                if (rc is IntelHexStartLinearAddressRecord sLar) {
                    instance.RunAddress = sLar.StartAddress;
                    instance.RunAddressDefined = true;
                    continue;
                }
                if (rc is IntelHexCRCRecord crcR) {
                    instance.CRC = crcR.CRC;
                    instance.CRCDefined = true;
                }
                // Reaching the end-of-file record completes the instance; this is the only path
                // that returns a non-null result.
                if (rc is IntelHexEndOfFileRecord) {
                    return instance;
                }
            }
            return null;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Reduce el tamaño de la longitud de los registros
        /// </summary>
        /// <param name="maximumDataLength">Maximo valor permitido para la longitud de los registros</param>
        /// <exception cref="IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException"></exception>
        public void ReduceRecordMaximumDataLength(int maximumDataLength) {
            if (!ValidRecordsList) throw new IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException();
            List<IntelHexBinaryDataRecord> rectorsList = new List<IntelHexBinaryDataRecord>();
            foreach (IntelHexBinaryDataRecord record in Records) {
                // Records already within the limit are kept as the same objects.
                if (record.Data.Length <= maximumDataLength) {
                    rectorsList.Add(record);
                    continue;
                }
                // Example: 40 bytes at 0x1000 with a limit of 16 give full pieces at 0x1000 and
                // 0x1010 and a remainder of 8 bytes at 0x1020.
                int numberOfRecords = record.Data.Length / maximumDataLength;
                int remainingData = record.Data.Length % maximumDataLength;
                uint address = record.Address;
                for (int i = 0; i < numberOfRecords; i++) {
                    byte[] data = record.Data.Skip(i * maximumDataLength).Take(maximumDataLength).ToArray();
                    // The two-argument constructor takes the declared length from the piece's
                    // actual length.
                    rectorsList.Add(new IntelHexBinaryDataRecord(address, data));
                    address += (uint)maximumDataLength;
                }

                if (remainingData > 0) {
                    byte[] data = record.Data.Skip(numberOfRecords * maximumDataLength).Take(remainingData).ToArray();
                    rectorsList.Add(new IntelHexBinaryDataRecord(address, data));
                }
            }
            // The list is replaced as a whole, so record order is kept, with each split record's
            // pieces in address order.
            Records = rectorsList;
        }

        /// <summary>
        /// Compacta los registros de datos eliminado sobrantes y respetando el tamaño máximo
        /// </summary>
        /// <param name="maximumDataLength">Maximo valor permitido para la longitud de los registros</param>
        /// <exception cref="IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException"></exception>
        public void CompactRecordsWithMaximumDataLength(byte maximumDataLength) {
            if (!ValidRecordsList) throw new IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException();
            // With no records there is nothing to merge, and Records[0] below would fail.
            if (Records.Count == 0) return;
            List<IntelHexBinaryDataRecord> resultList = new List<IntelHexBinaryDataRecord>();
            List<Utils.IntelHexBinaryDataRectorsConstructor> rectorsConstructors = new List<Utils.IntelHexBinaryDataRectorsConstructor>();

            // A record joins the current run only if it starts exactly where the run ends; any
            // gap, overlap or lower address starts a new run, so merging is complete only when the
            // list is in ascending address order.
            Utils.IntelHexBinaryDataRectorsConstructor cRect = new Utils.IntelHexBinaryDataRectorsConstructor(Records[0]);
            rectorsConstructors.Add(cRect);
            for (int i = 1; i < Records.Count; i++) {
                if (!cRect.TryAppendRecord(Records[i])) {
                    cRect = new Utils.IntelHexBinaryDataRectorsConstructor(Records[i]);
                    rectorsConstructors.Add(cRect);
                }
            }
            // Each run is cut back into records of at most maximumDataLength bytes. Example with a
            // limit of 32: 16 bytes at 0x00, 16 at 0x10 and 8 at 0x30 become 32 bytes at 0x00 and
            // 8 bytes at 0x30.
            for (int i = 0; i < rectorsConstructors.Count; i++)
                resultList.AddRange(rectorsConstructors[i].ToRecordList(maximumDataLength));
            Records = resultList;
        }

        /// <summary>
        /// Compacta los registros de datos eliminado sobrantes y respetando el tamaño máximo
        /// </summary>
        public void CompactRecordsWithMaximumBlockSize() {
            // Same run merging as CompactRecordsWithMaximumDataLength, but without the
            // ValidRecordsList check and with fixed 240-byte blocks from ToMaxBlockRecordList.
            if (Records.Count == 0) return;
            List<IntelHexBinaryDataRecord> resultList = new List<IntelHexBinaryDataRecord>();
            List<Utils.IntelHexBinaryDataRectorsConstructor> rectorsConstructors = new List<Utils.IntelHexBinaryDataRectorsConstructor>();

            Utils.IntelHexBinaryDataRectorsConstructor cRect = new Utils.IntelHexBinaryDataRectorsConstructor(Records[0]);
            rectorsConstructors.Add(cRect);
            for (int i = 1; i < Records.Count; i++) {
                if (!cRect.TryAppendRecord(Records[i])) {
                    cRect = new Utils.IntelHexBinaryDataRectorsConstructor(Records[i]);
                    rectorsConstructors.Add(cRect);
                }
            }
            for (int i = 0; i < rectorsConstructors.Count; i++)
                resultList.AddRange(rectorsConstructors[i].ToMaxBlockRecordList());
            Records = resultList;
        }
        /// <summary>
        /// Convierte a binario
        /// </summary>
        /// <param name="lowerAddress">Dirección inicial a partir de donde se va a convertir</param>
        /// <param name="firmwareSize">Espacio total en bytes del binario</param>
        /// <returns></returns>
        /// <exception cref="IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException"></exception>
        public byte[] ConvertToBin(uint lowerAddress, int firmwareSize) {
            if (!ValidRecordsList) throw new IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException();
            // The image is indexed from lowerAddress, so byte k holds address lowerAddress + k.
            // Addresses that no record covers keep the value FirmwareArray gave them.
            byte[] resultFirmware = BinUtils.FirmwareArray(firmwareSize);
            IntelHexBinaryDataRecord record = null;
            for (int iRecord = 0; iRecord < Records.Count; iRecord++) {
                record = Records[iRecord];
                // Any record that starts below the window or ends past it aborts the whole
                // conversion with an exception carrying the record, its index and the window.
                if (record.Address < lowerAddress) {
                    throw new IntelHexBinariesHexToBinException(record, iRecord, lowerAddress, firmwareSize);
                }
                // Example: with lowerAddress 0x8000 and size 256, a 16-byte record at 0x80F8 ends
                // at 0x8108 and throws.
                if (record.Address + record.Data.Length > lowerAddress + firmwareSize) {
                    throw new IntelHexBinariesHexToBinException(record, iRecord, lowerAddress, firmwareSize);
                }
                uint index = record.Address - lowerAddress;
                // Where records overlap, later ones overwrite earlier ones.
                for (int i = 0; i < record.DeclaredDataLength; i++)
                    resultFirmware[index + i] = record.Data[i];
            }
            return resultFirmware;
        }

        /// <summary>
        /// Copies the bytes of every record overlapping [lowerAddress, lowerAddress + size) into a
        /// new array, and returns true when the number of bytes copied equals size.
        /// </summary>
        public bool GetBinarySlice(uint lowerAddress, int size, out byte[] data) {
            // A zero size returns an empty array before the validity check runs.
            if (size == 0) {
                data = new byte[0];
                return true;
            }
            if (!ValidRecordsList) throw new IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException();
            IntelHexBinaryDataRecord record = null;
            byte[] resultFirmware = BinUtils.FirmwareArray(size);
            int sizeCorrectionLength = 0;
            for (int iRecord = 0; iRecord < Records.Count; iRecord++) {
                record = Records[iRecord];

                // Records that end at or before the window start, or begin past its end, are
                // skipped.
                if (record.Address + record.Data.Length <= lowerAddress) continue;
                if (record.Address > lowerAddress + size) continue;
                // auxIndex is the record's offset into the window and may be negative; startIndex
                // skips record bytes before the window and endIndex stops at the window end.
                // Example with lowerAddress 0x100 and size 16: a 16-byte record at 0xF8 has
                // auxIndex -8 and copies its bytes 8 to 15 into slots 0 to 7, while an 8-byte
                // record at 0x10C copies its bytes 0 to 3 into slots 12 to 15.
                long auxIndex = (long)record.Address - lowerAddress;
                long endIndex = (size - auxIndex) > record.Data.Length ? record.Data.Length : (size - auxIndex);
                long startIndex = auxIndex < 0 ? System.Math.Abs(auxIndex) : 0;
                for (int i = (int)startIndex; i < endIndex; i++) {
                    resultFirmware[auxIndex + i] = record.Data[i];
                    sizeCorrectionLength++;
                }
            }
            data = resultFirmware;
            return sizeCorrectionLength == size;
        }

        /// <summary>
        /// Reverse of GetBinarySlice with the same offset arithmetic: bytes of data are written
        /// into the Data arrays of overlapping records, changing them in place. True means the
        /// number of bytes written equals data.Length; addresses that no record covers are not
        /// added.
        /// </summary>
        public bool UpdateBinarySlice(uint lowerAddress, byte[] data) {
            if (!ValidRecordsList) throw new IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException();
            IntelHexBinaryDataRecord record = null;
            int size = data.Length;
            int sizeCorrectionLength = 0;
            for (int iRecord = 0; iRecord < Records.Count; iRecord++) {
                record = Records[iRecord];

                if (record.Address + record.Data.Length <= lowerAddress) continue;
                if (record.Address > lowerAddress + size) continue;
                long auxIndex = (long)record.Address - lowerAddress;
                long endIndex = (size - auxIndex) > record.Data.Length ? record.Data.Length : (size - auxIndex);
                long startIndex = auxIndex < 0 ? System.Math.Abs(auxIndex) : 0;
                for (int i = (int)startIndex; i < endIndex; i++) {
                    // Each record holds the array it was constructed with, so the write lands in
                    // that array.
                    record.Data[i] = data[auxIndex + i];
                    sizeCorrectionLength++;
                }
            }
            return sizeCorrectionLength == data.Length;
        }

        /// <summary>
        /// Convierte a binario
        /// </summary>
        /// <param name="firmwareSize">Espacio total en bytes del binario</param>
        /// <returns></returns>
        /// <exception cref="IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException"></exception>
        public byte[] ConvertToBin(int firmwareSize) {
            // The window starts at the lowest loaded address, and the caller chooses the size.
            return ConvertToBin(StartAddress, firmwareSize);
        }

        /// <summary>
        /// Convierte a binario con las dimensiones calculadas a partir del hex
        /// </summary>
        /// <returns></returns>
        /// <exception cref="IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException"></exception>
        public byte[] ConvertToBin() {
            // Example: StartAddress 0x8000 and EndAddress 0x80FF give a 256-byte image.
            return ConvertToBin(StartAddress, FirmwareSize);
        }

        /// <summary>
        /// The checksum covers the full image from ConvertToBin(), including fill bytes in gaps. It
        /// replaces any CRC read from a CRC record, and CRCDefined is left as it was.
        /// </summary>
        public ushort CalculateCRC() {
            CRC = CRCCalculator.CRC16(ConvertToBin());
            CRCCalculated = true;
            return CRC;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// StartAddress starts at uint.MaxValue and EndAddress at zero, so the first data record
        /// sets both.
        /// </summary>
        private IntelHexBinaries() {
            Records = new List<IntelHexBinaryDataRecord>();
            ValidRecordsList = true;
            StartAddress = uint.MaxValue;
            EndAddress = 0x0000;
            RunAddress = 0x0000;
            CRC = 0x0000;
            RunAddressDefined = false;
            CRCDefined = false;
            CRCCalculated = false;
        }
        #endregion
    }
}
