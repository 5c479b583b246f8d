using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

/// <summary>
/// Base for first-generation requests. The header is always tagged CLIENT_PHONE, and subclasses add
/// the payload through AddData.
/// </summary>
public abstract class AbstractRequestV1<TResponse, TResult> : IProtocolRequest<TResponse, TResult>
    where TResponse : IProtocolResponse<TResult>
{
    private readonly ICommandByteArrayBuilder commandByteArrayBuilder;
    private bool dataAdded;

    protected AbstractRequestV1(
        SERVER_CODE_TYPE destination,
        COMMAND_CODE_TYPE command)
    {
        // One builder per request instance. Its state persists across ToByteArray calls.
        commandByteArrayBuilder = new DefaultCommandByteArrayBuilder(
            CLIENT_CODE_TYPE.CLIENT_PHONE, destination, command);
    }

    protected virtual void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // do nothing
    }

    /// <summary>
    /// V1 headers carry no physical interface field, so the call is ignored.
    /// </summary>
    public void ChangePhysicalInterface(PHY_IFACE_TYPE iface)
    {
        // not interested
    }

    /// <summary>
    /// AddData runs only on the first call, so later calls reuse the payload already in the builder.
    /// </summary>
    public byte[] ToByteArray()
    {
        if (!dataAdded)
        {
            AddData(commandByteArrayBuilder);
            dataAdded = true;
        }
        return commandByteArrayBuilder.ToByteArray();
    }
}
