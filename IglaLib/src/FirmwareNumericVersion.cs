using HexLib;
using CommunityToolkit.HighPerformance;
using CommunityToolkit.HighPerformance.Enumerables;
using System;

namespace IglaLib
{
    /// <summary>
    /// Version parsed from firmware byte fields; major, minor and patch are shorts, so a number
    /// part above 32767 fails to parse and becomes 0.
    /// </summary>
    public class FirmwareNumericVersion
    {
        /// <summary>
        /// Shared sentinel with -1 in every part; ToString prints it as "n/a", and Compare places
        /// it below any real version.
        /// </summary>
        public static FirmwareNumericVersion InvalidVersion { get; } = new FirmwareNumericVersion(InvalidMajorVersion, InvalidMinorVersion, InvalidPatchVersion);

        private const short InvalidMajorVersion = -1;
        private const short InvalidMinorVersion = -1;
        private const short InvalidPatchVersion = -1;
        private const string InvalidNumericVersion = "n/a";
        public short MajorVersion { get; }
        public short MinorVersion { get; }
        public short PatchVersion { get; }
        public bool HasPostfixVersion { get; }
        public char PostfixVersion { get; }

        /// <summary>
        /// A space as postfix is the "no postfix" marker, so HasPostfixVersion is false for this
        /// overload.
        /// </summary>
        public FirmwareNumericVersion(short major, short minor, short patch) : this(major, minor, patch, ' ') { }

        public FirmwareNumericVersion(short major, short minor) : this(major, minor, 0) { }

        // DORNEVAN.Bussiness compares versions with tuples: version >= (3, 9), version >= (8, 2, 1).
        public static implicit operator FirmwareNumericVersion((int Major, int Minor) version) => new((short)version.Major, (short)version.Minor, 0);
        public static implicit operator FirmwareNumericVersion((int Major, int Minor, int Patch) version) => new((short)version.Major, (short)version.Minor, (short)version.Patch);

        public FirmwareNumericVersion(short major, short minor, short patch, char postfix)
        {
            MajorVersion = major;
            MinorVersion = minor;
            PatchVersion = patch;

            PostfixVersion = postfix;
            HasPostfixVersion = postfix != ' ';
        }


        /// <summary>
        /// Reads from skipFirst to the end of the array; fewer than 3 remaining bytes, or a null
        /// array, yields InvalidVersion.
        /// </summary>
        public static FirmwareNumericVersion FromData(byte[] data, int skipFirst = 0)
        {
            return ConvertFromHexData(data, skipFirst, (data?.Length ?? 0) - skipFirst);
        }

        public static FirmwareNumericVersion FromBluetoothData(byte[] data, int skipFirst = 0)
        {
            return ConvertFromHexData(data, skipFirst, (data?.Length ?? 0) - skipFirst);
        }

        public static FirmwareNumericVersion FromNumericVersion(NumericVersion numericVersion)
        {
            // Only major and minor are carried over; patch is always 0 and no postfix is set.
            return new FirmwareNumericVersion((short)numericVersion.MajorVersion, (short)numericVersion.MinorVersion, 0);
        }

        /// <summary>
        /// Never throws: every validation failure or parse exception is caught and turned into
        /// InvalidVersion.
        /// </summary>
        private static FirmwareNumericVersion ConvertFromHexData(byte[] data, int startIndex, int len)
        {
            try
            {
                #region Validate
                if (data == null)
                    throw new ArgumentNullException(nameof(data));

                const int MinSupportedLength = 3;
                if (len < MinSupportedLength)
                    throw new ArgumentException($"len must be equal to {MinSupportedLength} as minimal ({len} given)");

                if (data.Length - startIndex < len)
                    throw new ArgumentException($"Wrong version array size ({data.Length}) or startIndex ({startIndex}) for len ({len})");
                #endregion


                #region Old version array has only 3 bytes
                // A 3-byte field is read as digit, separator, digit; GetNumericValue gives -1 for
                // a non-digit, so a bad byte yields -1, not an error.
                if (len <= 3)
                {
                    //old version, 1 byte - major, 2 byte - minor
                    short major = (short)Char.GetNumericValue(Convert.ToChar(data[startIndex]));
                    //index + 1 is skipping .
                    short minor = (short)Char.GetNumericValue(Convert.ToChar(data[startIndex + 2]));
                    return new FirmwareNumericVersion(major, minor, 0);
                }
                #endregion


                //new version array has 5 bytes (0x32 0x2E 0x31 0x33 0x00), i.e. "2.13/0".
                //also as new 5+ bytes arrays contains an extra 0x00 array terminator at the end, but it's optional
                if (IsNewVersion(data, startIndex, len))
                {
                    // A field of 5 or more bytes that holds a dot is parsed as text; one without a
                    // dot falls through to InvalidVersion.
                    return ParseNewVersion(data, startIndex, len);
                }

                return InvalidVersion;
            }
            catch
            {
                //do nothing
                return InvalidVersion;
            }
        }

        /// <summary>
        /// True only when the slice is at least 5 bytes long and contains a dot.
        /// </summary>
        private static bool IsNewVersion(byte[] data, int startIndex, int len)
        {
            Span<byte> dataSpan = data.AsSpan().Slice(startIndex, len);

            //check 1: array has dot (.) symbol; 0x2E is dot byte
            bool isHasDot = System.MemoryExtensions.IndexOf(dataSpan, (byte)0x2E) > -1;

            //check 2: array length must be at least 5
            bool isLengthValid = dataSpan.Length >= 5;


            return isHasDot && isLengthValid;
        }

        /// <summary>
        /// Bytes map one to one to chars, so only ASCII digits, dots and letters parse as intended.
        /// </summary>
        private static FirmwareNumericVersion ParseNewVersion(byte[] data, int startIndex, int len)
        {

            //Original fw has 5 bytes in version field 1.1.2 `31.2E.31.32.00`
            Span<byte> dataSpan = data.AsSpan().Slice(startIndex, len);

            // Stack buffer sized to the field; fields are small firmware blocks, so this stays far
            // below stack limits.
            Span<char> chars = stackalloc char[dataSpan.Length];
            foreach (var b in dataSpan.Enumerate())
            {
                chars[b.Index] = (char)b.Value;
            }

            //For example, `2.13/0` (coop) or `1.1.1` (original fw)
            //short --> max value 32,767 
            short majorVersion = 0;
            short minorVersion = 0;
            short patchVersion = 0;
            char postfixVersion = ' ';

            int i = 0;
            SpanTokenizer<char> tokenizer = chars.Tokenize('.');

            while (tokenizer.MoveNext())
            {
                Span<char> valueSpan = tokenizer.Current;
                // Leading non-digits are dropped before parsing, but trailing ones are not, so
                // "13/0" fails to parse and gives 0.
                var normValueSpan = Normalize(valueSpan);
                switch (i)
                {
                    case 0:
                        majorVersion = ParseNumber(normValueSpan);
                        break;
                    case 1:
                        minorVersion = ParseNumber(normValueSpan);
                        break;
                    // Only the third token may carry a letter postfix and a trailing NUL
                    // terminator; these are not stripped from major or minor.
                    case 2:
                        (patchVersion, postfixVersion) = ParsePatchVersion(normValueSpan); ;
                        break;
                    default:
                        break;
                }

                i++;
            }

            return new FirmwareNumericVersion(majorVersion, minorVersion, patchVersion, postfixVersion);
        }

        //skip leading non-digit chars
        internal static ReadOnlySpan<char> Normalize(ReadOnlySpan<char> chars)
        {
            // If no digit is found, start stays 0 and the span is returned whole, which then fails
            // to parse and gives 0.
            int start = 0;
            for (int i = 0; i < chars.Length; i++)
            {
                var currentChar = chars[i];
                if (char.IsDigit(currentChar))
                {
                    start = i;
                    break;
                }
            }

            return chars.Slice(start);
        }

        /// <summary>
        /// Any unparsable or out-of-range text gives 0 rather than an error.
        /// </summary>
        internal static short ParseNumber(ReadOnlySpan<char> chars)
        {
            if (!short.TryParse(chars, out var val))
            {
                return 0;
            }

            return val;
        }

        internal static (short val, char liter) ParsePatchVersion(ReadOnlySpan<char> chars)
        {
            //if the last char exists '0' (end of string) => remove it
            var patchVersionSpan = chars.TrimEnd(new char[] { '\0' });

            int valueLength = patchVersionSpan.Length;
            // The letter counts as a postfix only when at least one char comes before it; a lone
            // "b" is parsed as a number, giving 0.
            bool hasLiterPostfix = valueLength > 1 && char.IsLetter(patchVersionSpan[valueLength - 1]);

            var numericValue = patchVersionSpan;

            if (hasLiterPostfix)
                numericValue = patchVersionSpan.Slice(0, valueLength - 1);

            var patchVersion = ParseNumber(numericValue);

            char patchPostfix = hasLiterPostfix ? patchVersionSpan[valueLength - 1] : ' ';

            return (patchVersion, patchPostfix);
        }

        /// <summary>
        /// These helpers compare without regard to the postfix, so 1.2.3b and 1.2.3 count as equal
        /// here.
        /// </summary>
        public bool GreatherOrEqualsTo(FirmwareNumericVersion other) => Compare(this, other) >= 0;
        public bool GreatherOrEqualsTo(short major, short minor) => GreatherOrEqualsTo(new FirmwareNumericVersion(major, minor, 0));
        public bool GreatherOrEqualsTo(short major, short minor, short patch) => GreatherOrEqualsTo(new FirmwareNumericVersion(major, minor, patch));
        public bool GreatherOrEqualsTo(short major, short minor, short patch, char liter) => GreatherOrEqualsTo(new FirmwareNumericVersion(major, minor, patch, liter));

        public bool LessOrEqualsTo(FirmwareNumericVersion other) => Compare(this, other) <= 0;
        public bool LessOrEqualsTo(short major, short minor) => LessOrEqualsTo(new FirmwareNumericVersion(major, minor, 0));
        public bool LessOrEqualsTo(short major, short minor, short patch) => LessOrEqualsTo(new FirmwareNumericVersion(major, minor, patch));
        public bool LessOrEqualsTo(short major, short minor, short patch, char liter) => LessOrEqualsTo(new FirmwareNumericVersion(major, minor, patch, liter));

        /// <summary>
        /// Compares major, then minor, then patch. Postfixes count only when isPostfixVersionAware
        /// is set; then a version with no postfix ranks above one with a postfix.
        /// </summary>
        public static int Compare(FirmwareNumericVersion first, FirmwareNumericVersion second, bool isPostfixVersionAware = false)
        {
            if (first.MajorVersion > second.MajorVersion) return 1;
            if (first.MajorVersion < second.MajorVersion) return -1;

            if (first.MinorVersion > second.MinorVersion) return 1;
            if (first.MinorVersion < second.MinorVersion) return -1;

            if (first.PatchVersion > second.PatchVersion) return 1;
            if (first.PatchVersion < second.PatchVersion) return -1;

            //Postfix version
            if (isPostfixVersionAware)
            {
                //second with postfix is greater
                if (second.HasPostfixVersion && !first.HasPostfixVersion) return 1;

                //first with postfix is greater
                if (first.HasPostfixVersion && !second.HasPostfixVersion) return -1;

                //compare as chars
                if (first.PostfixVersion > second.PostfixVersion) return 1;
                if (first.PostfixVersion < second.PostfixVersion) return -1;
            }

            return 0;
        }

        /// <summary>
        /// The hash ignores the postfix, as Equals(object) does by default.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(MajorVersion, MinorVersion, PatchVersion);
        }

        public override bool Equals(object obj)
        {
            // Ignores the postfix, unlike the == operator.
            return Equals(obj as FirmwareNumericVersion, false);
        }

        public bool Equals(FirmwareNumericVersion other, bool isPostfixVersionAware = false)
        {
            if (other is null)
                return false;

            // Optimization for a common success case.
            if (ReferenceEquals(this, other))
                return true;

            bool isEquals = other.MajorVersion == MajorVersion && other.MinorVersion == MinorVersion && other.PatchVersion == PatchVersion;

            if (isPostfixVersionAware)
                isEquals &= other.PostfixVersion == PostfixVersion;

            return isEquals;
        }


        #region Operators
        public static bool operator ==(FirmwareNumericVersion first, FirmwareNumericVersion second)
        {
            //If both are null, or both are same instance, return true.
            if (first is null)
                return second is null;

            // == compares the postfix as well, while Equals(object) and Compare do not.
            return first.Equals(second, true);
        }

        public static bool operator !=(FirmwareNumericVersion first, FirmwareNumericVersion second) => !(first == second);

        /// <summary>
        /// Compare returns exactly -1, 0 or 1, so testing for == -1 and == 1 is sufficient; these
        /// operators ignore the postfix.
        /// </summary>
        public static bool operator <(FirmwareNumericVersion first, FirmwareNumericVersion second) => Compare(first, second) == -1;

        public static bool operator >(FirmwareNumericVersion first, FirmwareNumericVersion second) => Compare(first, second) == 1;

        public static bool operator <=(FirmwareNumericVersion first, FirmwareNumericVersion second) => Compare(first, second) <= 0;

        public static bool operator >=(FirmwareNumericVersion first, FirmwareNumericVersion second) => Compare(first, second) >= 0;
        #endregion


        public override string ToString()
        {
            bool hasMajor = MajorVersion != InvalidMajorVersion;
            bool hasMinor = MinorVersion != InvalidMinorVersion;
            // Patch is not checked, so a version that is valid apart from patch -1 prints as
            // "x.y.-1".
            if (hasMajor && hasMinor)
            {
                if (HasPostfixVersion)
                    return $"{MajorVersion}.{MinorVersion}.{PatchVersion}{PostfixVersion}";

                return $"{MajorVersion}.{MinorVersion}.{PatchVersion}";
            }
            else
            {
                return InvalidNumericVersion;
            }
        }
    }
}
