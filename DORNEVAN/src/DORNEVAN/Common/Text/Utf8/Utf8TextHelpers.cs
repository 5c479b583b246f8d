using System.Text;

namespace DORNEVAN.Common.Text.Utf8;

public static class Utf8TextHelpers
{
    /// <summary>
    /// UTF-8 that writes no byte order mark.
    /// </summary>
    public static readonly Encoding NoBom = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);
}
