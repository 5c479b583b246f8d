/*
 * Base of the v2 requests. The constructor fills one StmNrfV2CommandByteArrayBuilder with
 * CLIENT_APP as sender plus the given destination, command, group and id, and each subclass
 * appends its payload in AddData. ToByteArray fills the payload on its first call and then
 * serializes the builder. ChangePhysicalInterface forwards to that same builder.
 */
using System.Runtime.CompilerServices;
using Author;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2
{
    public abstract class AbstractRequestV2<TResponse, TResult, TId> : IProtocolRequest<TResponse, TResult>,
        ICommandByteArray
        where TResponse : IProtocolResponse<TResult>
        where TId : struct
    {
        /// <summary>
        /// One builder per request holds both header and payload; it is created in the constructor
        /// and never replaced.
        /// </summary>
        private readonly StmNrfV2CommandByteArrayBuilder<TId> commandByteArrayBuilder;
        /// <summary>
        /// Stays false until AddData has returned once, so a second ToByteArray does not append the
        /// payload a second time.
        /// </summary>
        private bool dataAdded;

        /// <summary>
        /// Called on the first ToByteArray only; implementations append payload to the shared builder.
        /// </summary>
        protected abstract void AddData(ICommandByteArrayBuilder commandByteArrayBuilder);

        protected AbstractRequestV2(GlobalConf.SERVER_CODE_TYPE destination, GlobalConf.COMMAND_CODE_TYPE cmd,
            GlobalConf.CMD_GROUP_ID idGroup, TId id)
        {
            // The sender code is always CLIENT_APP; only destination, command, group and id vary
            // between subclasses.
            this.commandByteArrayBuilder = new StmNrfV2CommandByteArrayBuilder<TId>(GlobalConf.CLIENT_CODE_TYPE.CLIENT_APP, destination, cmd, idGroup, id);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ChangePhysicalInterface(GlobalConf.PHY_IFACE_TYPE iface)
        {
            this.commandByteArrayBuilder.ChangePhysicalInterface(iface);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public byte[] ToByteArray()
        {
            // AddData runs only on the first call; later calls reuse the payload in the builder.
            if (!this.dataAdded)
            {
                this.AddData(this.commandByteArrayBuilder);
                this.dataAdded = true;
            }
            return this.commandByteArrayBuilder.ToByteArray();
        }
    }
}
