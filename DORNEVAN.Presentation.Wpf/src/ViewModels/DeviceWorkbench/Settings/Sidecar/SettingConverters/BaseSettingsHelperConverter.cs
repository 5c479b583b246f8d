/*
 * Converts between raw setting bytes and the values shown in the settings view; subclasses supply
 * only the decode, fallback and encode steps. Convert copies the input, decodes it, falls back to
 * the subclass default on any exception and then reshapes the result to the requested type.
 * ConvertBack turns a view value into TTarget and hands it to the subclass encoder.
 */
#nullable enable
using System;
using DORNEVAN.Common;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters
{
    /// <summary>
    /// Базовын класс для конвертеров
    /// </summary>
    internal abstract class BaseSettingsHelperConverter<TTarget> : ISettingsHelperConverter
    {
        /// <summary>
        /// One-byte array that is decoded when AnyOrNotNulled rejects the input. It is copied
        /// before use, so subclasses never receive this shared instance.
        /// </summary>
        public static byte[] DefaultZeroByteArray { get; } = new byte[1];
        protected abstract TTarget FromHexString(byte[] byteArray);
        protected abstract TTarget FromDefaultValue();
        protected abstract byte[] ToByteArray(TTarget value);

        public object? Convert(byte[] input, Type type)
        {
            byte[] processedBytes;

            if (input.AnyOrNotNulled())
            {
                var size = input.Length;
                processedBytes = new byte[size];
                // Decoding works on a private copy, so a subclass that changes its array, like the
                // flipped preamble converter reversing bytes, leaves the caller's buffer
                // untouched.
                Array.Copy(input, processedBytes, size);
            }
            else
            {
                var size = DefaultZeroByteArray.Length;
                processedBytes = new byte[size];
                Array.Copy(DefaultZeroByteArray, processedBytes, size);
            }

            object? processed;

            try
            {
                processed = this.FromHexString(processedBytes);
            }
            catch
            {
                // Any exception from decoding falls back to the subclass default instead of
                // propagating. For example, reading three bytes from the one-byte default array
                // throws, and the result becomes an empty string.
                processed = this.FromDefaultValue();
            }

            // Numeric target types are converted, string types get ToString, and any other type
            // receives the decoded object unchanged.
            return ConvertToInternalType(processed, type);
        }

        public byte[] ConvertBack(object input, Type type)
        {
            TTarget? processed;

            if (input is string stringObject)
            {
                if (string.IsNullOrWhiteSpace(stringObject))
                {
                    // Blank or whitespace text becomes default(TTarget), which is null for the
                    // string converters.
                    processed = default;
                }
                else
                {
                    processed = input.Convert<TTarget>();
                }
            }
            else
            {
                if (ConversionExtensions.IsNumericType(typeof(TTarget)))
                {
                    processed = input.Convert<TTarget>();
                }
                else
                {
                    // A direct cast for non-numeric targets throws InvalidCastException when the
                    // input is of another type.
                    processed = (TTarget)input;
                }
            }

            // Most subclasses throw NotSupportedException here, so in the files shown only the
            // plain-string and hex-string converters can encode back.
            return this.ToByteArray(processed);
        }

        private static object? ConvertToInternalType(object? input, Type type)
        {
            if (ConversionExtensions.IsNumericType(type))
            {
                return input.Convert(type);
            }
            else if (ConversionExtensions.IsStringType(type))
            {
                return input.ToString();
            }
            else
            {
                return input;
            }
        }
    }
}
