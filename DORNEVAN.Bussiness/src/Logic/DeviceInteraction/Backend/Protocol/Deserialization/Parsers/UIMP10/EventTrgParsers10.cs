namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

/// <summary>
/// Reply to the reset-settings event: the TRG byte after the event id.
/// </summary>
internal readonly struct ResetSettingsParser : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        // The TRG value is read from byte 0 in place, so the span must hold its full width. Bytes
        // after it are ignored.
        if (bytes.Length < sizeof(TRG))
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for reset settings response; awaiting [{sizeof(TRG)}]");

        // Values other than the three handled here, including TRG_TRUE and TRG_FALSE, are reported
        // as an undetermined status.
        return Unsafe.As<byte, TRG>(ref MemoryMarshal.GetReference(bytes)) switch
        {
            TRG.TRG_READY => Result.Ok(),
            TRG.TRG_ERROR => new NotSupportedException("Unable to reset settings on device; request may not be fulfilled now"),
            TRG.TRG_CANCELED => new OperationCanceledException("Resetting settings has been cancelled on device"),
            _ => new InvalidOperationException("Unable to determinte status device after reset settings request")
        };
    }
}

/// <summary>
/// Reply to the user warning button training event: the TRG byte after the event id.
/// </summary>
internal readonly struct UserWarningButtonTrainingParser : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < sizeof(TRG))
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for user warning button training response; awaiting [{sizeof(TRG)}]");

        // This uses the same mapping as the reset-settings reply, so only TRG_READY succeeds.
        return Unsafe.As<byte, TRG>(ref MemoryMarshal.GetReference(bytes)) switch
        {
            TRG.TRG_READY => Result.Ok(),
            TRG.TRG_ERROR => new NotSupportedException("Unable to start user warning button training on device; request may not be fulfilled now"),
            TRG.TRG_CANCELED => new OperationCanceledException("Unable to start user warning button training on device"),
            _ => new InvalidOperationException("Unable to determinte status device after trying to start user warning button training request")
        };
    }
}
