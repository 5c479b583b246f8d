/*
 * Serialization contracts for commands. A command turns into a byte array. A builder adds raw
 * bytes and returns itself, which lets the request AddData methods chain their calls.
 */
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol
{
    public interface ICommandByteArray
    {
        byte[] ToByteArray();
    }
    public interface ICommandByteArrayBuilder : ICommandByteArray
    {
        ICommandByteArrayBuilder AddSingleRawByte(byte @byte);
        ICommandByteArrayBuilder AddRawBytes(System.Collections.Generic.IEnumerable<byte> bytes);
    }
}
