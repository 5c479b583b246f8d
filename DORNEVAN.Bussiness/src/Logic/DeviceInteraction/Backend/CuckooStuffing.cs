/*
 * Encodes a byte block so the result contains no 0x00 bytes, and decodes it back. Zero bytes are
 * replaced by a rolling escape code E1, and literal E1 or E2 bytes are escaped with a leading E2.
 * Each time an escape is spent on a literal, that code is replaced by the next value from a small
 * xorshift generator. Stuff and Unstuff start from the same seed state and advance it at the same
 * points, so the decoder's codes track the encoder's without being sent.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

/// <summary>
/// Кукушкин-стаффинг
/// </summary>
internal static class CuckooStuffing
{
    private const byte InitE1 = 0xC1;
    private const byte InitE2 = 0xF8;

    public static int Stuff(Span<byte> outputBuffer, ReadOnlySpan<byte> inData)
    {
        // Each input byte yields at most two output bytes (the literal E1 case), so twice the
        // input length is the worst case.
        if (outputBuffer.Length < inData.Length * 2)
            throw new ArgumentException($"{nameof(outputBuffer)} must be twice larger than {nameof(inData)}");

        int outPos = 0;

        ECodeGeneratorState state = ECodeGeneratorState.Default;
        byte currentE1 = InitE1;
        byte currentE2 = InitE2;

        for (int i = 0; i < inData.Length; i++)
        {
            if (inData[i] == 0x00)
            {
                // A zero becomes the current E1, and neither escape code is ever zero, so the
                // output holds no 0x00. With the initial codes, [0x00, 0xC1] gives [0xC1, 0xF8,
                // 0xC1].
                outputBuffer[outPos++] = currentE1;
            }
            else if (inData[i] == currentE1)
            {
                outputBuffer[outPos++] = currentE2;
                outputBuffer[outPos++] = currentE1;
                currentE1 = NextECode(ref state, currentE2);
            }
            else if (inData[i] == currentE2)
            {
                outputBuffer[outPos++] = currentE2;

                // A literal E2 is doubled only when the next byte would otherwise be read as an
                // escape. For example, [0xF8, 0x00] gives [0xF8, 0xF8, 0xC1]. Before an ordinary
                // byte, or at the end, a single E2 stands for itself.
                if (i + 1 < inData.Length)
                {
                    byte nextByte = inData[i + 1];

                    if (nextByte == 0x00 || nextByte == currentE1 || nextByte == currentE2)
                    {
                        outputBuffer[outPos++] = currentE2;
                        currentE2 = NextECode(ref state, currentE1);
                    }
                }
            }
            else
            {
                outputBuffer[outPos++] = inData[i];
            }
        }

        return outPos;
    }

    public static int Unstuff(Span<byte> outData, ReadOnlySpan<byte> inData)
    {
        // Unstuffed output is never longer than its input, so an output the size of the input is
        // enough.
        if (outData.Length < inData.Length)
            throw new ArgumentException($"{nameof(outData)} must same size as {nameof(inData)}");

        int outPos = 0;

        ECodeGeneratorState state = ECodeGeneratorState.Default;
        byte currentE1 = InitE1;
        byte currentE2 = InitE2;

        for (int i = 0; i < inData.Length; i++)
        {
            if (inData[i] == currentE1)
            {
                outData[outPos++] = 0x00;
            }
            else if (inData[i] == currentE2 && i + 1 < inData.Length)
            {
                if (inData[i + 1] == currentE1)
                {
                    i++;
                    outData[outPos++] = currentE1;
                    currentE1 = NextECode(ref state, currentE2);
                }
                else if (inData[i + 1] == currentE2)
                {
                    i++;
                    outData[outPos++] = currentE2;
                    currentE2 = NextECode(ref state, currentE1);
                }
                else
                {
                    outData[outPos++] = inData[i];
                }
            }
            else
            {
                outData[outPos++] = inData[i];
            }
        }

        return outPos;
    }

    private static byte NextECode(ref ECodeGeneratorState s, byte verboten)
    {
        do
        {
            // This is one xorshift step over the four state bytes. The loop repeats until W is
            // neither zero nor the other escape code, which keeps E1 and E2 distinct and non-zero.
            byte t = (byte)(s.X ^ (s.X << 3));
            s.X = s.Y;
            s.Y = s.Z;
            s.Z = s.W;
            s.W = (byte)(s.W ^ (s.W >> 5) ^ t ^ (t >> 2));
        } while (s.W == 0 || s.W == verboten);

        return s.W;
    }

    public ref struct ECodeGeneratorState
    {
        public ECodeGeneratorState(byte x, byte y, byte z, byte w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static ECodeGeneratorState Default => new(x: 21, y: 229, z: 181, w: 51);

        public byte X { get; set; }
        public byte Y { get; set; }
        public byte Z { get; set; }
        public byte W { get; set; }
    }
}
