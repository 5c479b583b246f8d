/*
 * Filter over raw reply bytes. Applicable tests whether the bytes match, and Process handles them.
 * Because the bytes come as a ReadOnlySpan, an implementation cannot keep them in a field past the
 * call.
 */
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    internal interface IReplyCustomFilter
    {
        string Name { get; }

        bool Applicable(ReadOnlySpan<byte> bytes);
        void Process(ReadOnlySpan<byte> bytes);
    }
}
