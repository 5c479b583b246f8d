namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;

// SRP - only data deserialization related staff
// Open/Closed - prepass and user data execution steps
[StructLayout(LayoutKind.Auto)]
internal readonly struct DeserializationPipeline<TPrepassProcessor, TUserDataProcessor, TResult>(TPrepassProcessor prepassProcessor, TUserDataProcessor userDataProcessor) : IDeserailizationPipeline<TResult>, IDeserailizationPipeline
    where TPrepassProcessor : IPrePassProcessor
    where TUserDataProcessor : IUserDataProcessor<TResult>
{
    /// <summary>
    /// The user data processor runs only when the prepass succeeds, and it sees only the remainder
    /// the prepass returned, never the raw buffer.
    /// </summary>
    public Result<TResult> Deserialize(Span<byte> data)
    {
        //pre-pass - before real deserialization
        var prepassResult = prepassProcessor.Execute(data);
        if (!prepassResult)
        {
            return Result.Error<TResult>(prepassResult.Exception);
        }
        return userDataProcessor.Execute(prepassResult.Value);
    }

    /// <summary>
    /// For callers that only need to know the reply was valid.
    /// </summary>
    Result IDeserailizationPipeline.Deserialize(Span<byte> data) => Deserialize(data);
}
