/*
 * Holds a three-digit code and stores it as three bytes, one per digit.
 */
namespace IglaLib.stm.pelvitix
{
    public sealed class PelvitixFirmwareCode
    {
        public const int DataSize = 3;

        public string SecretCode { get; set; }

        public PelvitixFirmwareCode()
        {
            SecretCode = "323";
        }

        public PelvitixFirmwareCode(string secretCode)
        {
            SecretCode = secretCode;
        }

        public byte[] toByteArray()
        {
            // Each character is parsed on its own, so "507" becomes {5, 0, 7}. Fewer than three
            // characters, or any non-digit among the first three, makes this throw.
            return new byte[] { byte.Parse(SecretCode.Substring(0, 1)), byte.Parse(SecretCode.Substring(1, 1)), byte.Parse(SecretCode.Substring(2, 1)) };
        }
    }
}
