/*
 * Parses an NRF version response. Byte 0 must equal the firmware version type given at
 * construction. The bytes after it carry the version either as two big-endian 16-bit numbers or as
 * two single bytes, and it is returned as a FirmwareNumericVersion with patch 0.
 */
using System;
using System.Buffers.Binary;
using DORNEVAN.Common;
using Author.GlobalConf;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

/// <summary>
/// Parser for responses on NRF version command;
/// valid only for protocol version `1.0`+
/// </summary>
internal readonly struct NRFVersionParser10
    : IUserDataProcessor<FirmwareNumericVersion>
{
    private readonly FW_VERSION fwVersion;

    public NRFVersionParser10(FW_VERSION fwVersion)
    {
        this.fwVersion = fwVersion;
    }
    public Result<FirmwareNumericVersion> Execute(ReadOnlySpan<byte> bytes)
    {
        // Three bytes means the type byte plus two single-byte parts, so the fallback below can
        // always index versionBytes[0] and [1].
        if (bytes.Length < 3)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for NRF version response; mininal length [{3}]");
        }

        // handle NRF version type
        var fwVersionOnBytes = (FW_VERSION)bytes[0];
        if (this.fwVersion != fwVersionOnBytes)
        {
            return new InvalidOperationException(
                $"Invalid FW version type [{fwVersionOnBytes}]; awaiting [{this.fwVersion}]");
        }

        var versionBytes = bytes.Slice(1);
        // The wide form is used only when exactly four bytes follow the type byte; any other
        // length uses the single-byte form and ignores extra bytes. Example: {type,
        // 0x00,0x02,0x00,0x05} and {type, 2, 5} both give 2.5.
        if (versionBytes.Length == 2 * sizeof(short))
        {
            short high = BinaryPrimitives.ReadInt16BigEndian(
                versionBytes.Slice(0, length: sizeof(short)));
            short low = BinaryPrimitives.ReadInt16BigEndian(
                versionBytes.Slice(sizeof(short), length: sizeof(short)));

            return new FirmwareNumericVersion(high, low, patch: 0);
        }

        return new FirmwareNumericVersion(
            major: (short)versionBytes[0],
            minor: (short)versionBytes[1],
            patch: 0);
    }
}
