/*
 * Immutable records carrying the arguments of the jump-to-bootloader and reboot device commands.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;

using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using IglaLib;

public readonly record struct JumpToBootloaderData(byte Revision, STMFirmwareDateVersion Version);

public readonly record struct RebootData(RebootStatus Status);
