/*
 * Declares GetStatusV2 as an empty internal class with no fields or methods, so it carries no
 * behavior.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using Author.GlobalConf;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Protocol.v2
{
    internal class GetStatusV2
    {
    }
}
