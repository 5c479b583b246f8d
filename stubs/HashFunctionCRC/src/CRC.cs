// Stand-in for the CRC part of the Data.HashFunction library (System.Data.HashFunction.CRC, not served): only what
// IglaLib's XBinFileParser calls, CRCFactory.Instance.Create(CRCConfig.CRC32_POSIX).ComputeHash(data).Hash. The served
// System.Data.HashFunction.Core package gives the interfaces, HashFunctionBase (ComputeHash) and HashValue.
using System.Buffers.Binary;
using System.Data.HashFunction.Core;
using System.Data.HashFunction.Core.Utilities.UnifiedData;

namespace System.Data.HashFunction.CRC;

/// <summary>A 32-bit CRC, most significant bit first (not reflected).</summary>
public sealed class CRCConfig
{
    /// <summary>CRC-32/POSIX: polynomial 0x04C11DB7, initial value 0, output inverted.</summary>
    public static CRCConfig CRC32_POSIX { get; } = new(0x04C11DB7, 0, 0xFFFFFFFF);

    private CRCConfig(uint polynomial, uint initialValue, uint xOrOut)
    {
        Polynomial = polynomial;
        InitialValue = initialValue;
        XOrOut = xOrOut;
    }

    public uint Polynomial { get; }
    public uint InitialValue { get; }
    public uint XOrOut { get; }
}

public sealed class CRCFactory
{
    public static CRCFactory Instance { get; } = new();

    public IHashFunction Create(CRCConfig config) => new CRC(config);

    /// <summary>The hash is the CRC value, little-endian.</summary>
    private sealed class CRC(CRCConfig config) : HashFunctionBase
    {
        public override int HashSizeInBits => 32;

        protected override byte[] ComputeHashInternal(IUnifiedData data, CancellationToken cancellationToken)
        {
            var crc = config.InitialValue;
            data.ForEachRead((buffer, offset, count) =>
            {
                for (var i = offset; i < offset + count; i++)
                {
                    crc ^= (uint)buffer[i] << 24;
                    for (var bit = 0; bit < 8; bit++)
                        crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ config.Polynomial : crc << 1;
                }
            }, cancellationToken);

            var hash = new byte[4];
            BinaryPrimitives.WriteUInt32LittleEndian(hash, crc ^ config.XOrOut);
            return hash;
        }
    }
}
