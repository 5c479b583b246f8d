/*
 * A dedicated exception type that only passes its message to Exception.
 */
using System;


namespace HexLib {
    public class BinUtilsConversionException : System.Exception {
        public BinUtilsConversionException(string info) : base(info) {
        }
    }
}
