/*
 * Outcomes a device dispatcher reports when discovering a device, and a filter contract in which
 * Applicable decides whether Process handles an incoming reply.
 */
using System.Net.NetworkInformation;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;
using DORNEVAN.Common;
using DORNEVAN.Transport;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

enum DeviceDispatcherDiscoverStatus
{
    Accepted,
    Discarded,
    Zombied,
    AlreadyExists,
}

interface IReplyFilter
{
    string Name { get; }
    bool Applicable(DeviceData response);
    void Process(DeviceData response);
}
