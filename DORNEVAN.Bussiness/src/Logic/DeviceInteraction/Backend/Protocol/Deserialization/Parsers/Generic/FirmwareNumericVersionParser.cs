using DORNEVAN.Common;
using IglaLib;
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;

/// <summary>
/// Generic parser for numeric based firmware version: [major]:[minor] or [major]:[minor]:[revision]
/// </summary>
internal readonly struct FirmwareNumericVersionParser
    : IUserDataProcessor<FirmwareNumericVersion>
{
    /// <summary>
    /// All layout and length checks live in FirmwareNumericVersion.FromData; this wrapper adds
    /// none.
    /// </summary>
    public Result<FirmwareNumericVersion> Execute(ReadOnlySpan<byte> data)
        => FirmwareNumericVersion.FromData(data);
}
