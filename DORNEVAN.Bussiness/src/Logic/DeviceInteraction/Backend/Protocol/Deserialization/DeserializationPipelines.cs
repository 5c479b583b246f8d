namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;

/// <summary>
/// A reply with no contents to read: only the prepass (header checks) runs.
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal readonly struct DeserializationPipeline<TPrepassProcessor>(TPrepassProcessor prepassProcessor) : IDeserailizationPipeline
    where TPrepassProcessor : IPrePassProcessor
{
    public Result Deserialize(Span<byte> data)
    {
        var prepassResult = prepassProcessor.Execute(data);
        return prepassResult ? Result.Ok() : Result.Error(prepassResult.Exception);
    }
}

/// <summary>
/// A reply whose contents are checked but give no value: the user data processor runs on what the
/// prepass leaves.
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal readonly struct DeserializationPipeline<TPrepassProcessor, TUserDataProcessor>(TPrepassProcessor prePass, TUserDataProcessor userDataProcessor = default) : IDeserailizationPipeline
    where TPrepassProcessor : IPrePassProcessor
    where TUserDataProcessor : struct, IUserDataProcessor
{
    public Result Deserialize(Span<byte> data)
    {
        var prepassResult = prePass.Execute(data);
        if (!prepassResult)
        {
            return Result.Error(prepassResult.Exception);
        }
        return userDataProcessor.Execute(prepassResult.Value);
    }
}
