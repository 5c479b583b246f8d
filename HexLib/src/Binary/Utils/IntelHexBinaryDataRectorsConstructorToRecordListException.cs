/*
 * Raised by ToRecordList when a run's declared byte count and collected byte count differ. Both
 * counts are kept as properties and also appear in the message.
 */
using System;

namespace HexLib.Binary.Utils {
    public class IntelHexBinaryDataRectorsConstructorToRecordListException : Exception {
        public int DeclaredDataSize { get; private set; }
        public int ActualDataSize { get; private set; }
        public IntelHexBinaryDataRectorsConstructorToRecordListException(int declaredDataSize, int actualDataSize) : base($"Can't conver to to custom size records list when declared data size ({declaredDataSize}) is not equals to actual data size ({actualDataSize})") {
            DeclaredDataSize = declaredDataSize;
            ActualDataSize = actualDataSize;
        }
    }
}
