/*
 * Accumulates a run of address-contiguous data records into one growing byte list, then cuts the
 * run back into records. The compaction methods create one for the first record and call
 * TryAppendRecord for each following record, starting a new one when it refuses. Each run is then
 * emitted by ToRecordList with a chosen limit or by ToMaxBlockRecordList in 240-byte blocks.
 * DeclaredDataLength is an int, so a run can exceed 255 bytes.
 */
using System.Linq;
using System.Collections.Generic;

namespace HexLib.Binary.Utils {
    public class IntelHexBinaryDataRectorsConstructor {
        #region Properties

        public uint StartAddress { get; private set; }
        public List<byte> Data { get; private set; }
        public int DeclaredDataLength { get; private set; }
        #endregion

        #region Other properties
        /// <summary>
        /// This is the address right after the run, computed from the declared length: a run
        /// starting at 0x1000 with 48 declared bytes expects 0x1030.
        /// </summary>
        public uint NextExpectedAddress => StartAddress + (uint)DeclaredDataLength;
        public bool ValidDataLength => Data.Count == DeclaredDataLength;
        #endregion

        #region Constructor
        public IntelHexBinaryDataRectorsConstructor(IntelHexBinaryDataRecord record) {
            StartAddress = record.Address;
            Data = new List<byte>(record.Data);
            DeclaredDataLength = record.DeclaredDataLength;
        }
        #endregion

        #region Public methods
        public bool TryAppendRecord(IntelHexBinaryDataRecord record) {
            // Once the collected bytes and the declared length disagree, the run accepts no more
            // records.
            if (!ValidDataLength) return false;
            if (record.Address == NextExpectedAddress) {
                Data.AddRange(record.Data);
                DeclaredDataLength += record.DeclaredDataLength;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Convierte a una lista de datos personalizada, Los datos no coinciden con los datos del array
        /// </summary>
        /// <param name="maximumRecordDataLength"></param>
        /// <returns></returns>
        /// <exception cref="IntelHexBinaryDataRectorsConstructorToRecordListException"></exception>
        public List<IntelHexBinaryDataRecord> ToRecordList(byte maximumRecordDataLength) {
            // A mismatched run is refused here because the slicing below counts by declared
            // length.
            if (!ValidDataLength) throw new IntelHexBinaryDataRectorsConstructorToRecordListException(DeclaredDataLength, Data.Count);
            List<IntelHexBinaryDataRecord> resultList = new List<IntelHexBinaryDataRecord>();
            uint auxAddress = StartAddress;
            // Example with a limit of 32 and 80 bytes: 32 bytes at StartAddress, 32 at
            // StartAddress+32 and 16 at StartAddress+64. A limit of zero throws
            // DivideByZeroException.
            int numberOfRecords = DeclaredDataLength / maximumRecordDataLength;
            int remainingData = DeclaredDataLength % maximumRecordDataLength;
            for (int i = 0; i < numberOfRecords; i++) {
                byte[] data = Data.Skip(i * maximumRecordDataLength).Take(maximumRecordDataLength).ToArray();
                resultList.Add(new IntelHexBinaryDataRecord(auxAddress, data));
                auxAddress += maximumRecordDataLength;
            }

            if (remainingData > 0) {
                byte[] data = Data.Skip(numberOfRecords * maximumRecordDataLength).Take(remainingData).ToArray();
                resultList.Add(new IntelHexBinaryDataRecord(auxAddress, data));
            }
            return resultList;
        }
        #endregion

        #region Others Methods

        public List<IntelHexBinaryDataRecord> ToMaxBlockRecordList() {
            List<IntelHexBinaryDataRecord> resultList = new List<IntelHexBinaryDataRecord>();
            uint auxAddress = StartAddress;
            int numberOfRecords = DeclaredDataLength / 240;
            int remainingData = DeclaredDataLength % 240;
            // appendedData counts bytes held beyond the declared length; they are added to the
            // last record instead of raising an error. Example: 500 declared and 503 held give 240
            // bytes at StartAddress, 240 at StartAddress+240 and 23 at StartAddress+480.
            int appendedData = Data.Count - DeclaredDataLength;
            for (int i = 0; i < numberOfRecords; i++) {
                byte[] data = Data.Skip(i * 240).Take(240).ToArray();
                resultList.Add(new IntelHexBinaryDataRecord(auxAddress, data));
                auxAddress += 240;
            }

            if (remainingData + appendedData > 0) {
                List<byte> data = new List<byte>();
                data.AddRange(Data.Skip(numberOfRecords * 240).Take(remainingData).ToArray());
                data.AddRange(Data.Skip(DeclaredDataLength).Take(appendedData).ToArray());
                resultList.Add(new IntelHexBinaryDataRecord(auxAddress, data.ToArray()));
            }
            return resultList;
        }
        #endregion
    }
}
