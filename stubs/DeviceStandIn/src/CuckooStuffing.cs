// Stand-in for the car-security device: the byte stuffing of its stuffed links (USB, BLE), as the
// wire notes give it. Zero never appears inside a frame: 00 -> E1; E1 -> E2 E1 and E1 moves on;
// E2 -> E2, doubled when the next byte is 00, E1 or E2, and then E2 moves on. The escape codes start
// at C1/F8 for every frame and move on by a xorshift generator seeded (21, 229, 181, 51).
namespace StandIns.Device;

public static class CuckooStuffing
{
    public static byte[] Stuff(ReadOnlySpan<byte> data)
    {
        var output = new List<byte>(data.Length * 2);
        var codes = new EscapeCodes();
        for (var i = 0; i < data.Length; i++)
        {
            var b = data[i];
            if (b == 0)
                output.Add(codes.E1);
            else if (b == codes.E1)
            {
                output.Add(codes.E2);
                output.Add(codes.E1);
                codes.NextE1();
            }
            else if (b == codes.E2)
            {
                output.Add(codes.E2);
                if (i + 1 < data.Length && (data[i + 1] == 0 || data[i + 1] == codes.E1 || data[i + 1] == codes.E2))
                {
                    output.Add(codes.E2);
                    codes.NextE2();
                }
            }
            else
                output.Add(b);
        }

        return output.ToArray();
    }

    public static byte[] Unstuff(ReadOnlySpan<byte> data)
    {
        var output = new List<byte>(data.Length);
        var codes = new EscapeCodes();
        for (var i = 0; i < data.Length; i++)
        {
            var b = data[i];
            if (b == codes.E1)
                output.Add(0);
            else if (b == codes.E2 && i + 1 < data.Length && data[i + 1] == codes.E1)
            {
                output.Add(codes.E1);
                codes.NextE1();
                i++;
            }
            else if (b == codes.E2 && i + 1 < data.Length && data[i + 1] == codes.E2)
            {
                output.Add(codes.E2);
                codes.NextE2();
                i++;
            }
            else
                output.Add(b);
        }

        return output.ToArray();
    }

    private sealed class EscapeCodes
    {
        private byte x = 21, y = 229, z = 181, w = 51;

        public byte E1 { get; private set; } = 0xC1;
        public byte E2 { get; private set; } = 0xF8;

        public void NextE1() => E1 = Next(E2);
        public void NextE2() => E2 = Next(E1);

        private byte Next(byte other)
        {
            do
            {
                var t = (byte)(x ^ (x << 3));
                (x, y, z) = (y, z, w);
                w = (byte)(w ^ (w >> 5) ^ t ^ (t >> 2));
            } while (w == 0 || w == other);

            return w;
        }
    }
}
