/*
 * Autostart training protocol versions, with explicit values zero and one.
 */
using System.Net.NetworkInformation;

using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;

enum AutostartTrainingVersion
{
    Version20 = 0,
    Version21 = 1
}
