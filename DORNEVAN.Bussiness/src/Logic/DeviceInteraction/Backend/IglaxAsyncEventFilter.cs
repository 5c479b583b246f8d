/*
 * Claims event replies, meaning those at least six bytes long whose third byte matches EventV2's
 * event code, and discards them. The replies manager then neither offers them to later filters nor
 * logs them as unmatched.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Protocol;
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    internal class IglaxAsyncEventFilter : IReplyCustomFilter
    {
        private const string EventFilterName = nameof(IglaxAsyncEventFilter);

        public string Name => EventFilterName;

        public bool Applicable(ReadOnlySpan<byte> bytes)
        {
            return EventV2.IsValidHeader(bytes);
        }

        public void Process(ReadOnlySpan<byte> bytes)
        {
            // do nothing
            // this is an empty filter
        }
    }
}
