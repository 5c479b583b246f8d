/*
 * Extends IDataStream with a single Clear operation.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Decoding;

interface IStuffedDataStream : IDataStream
{
    void Clear();
}
