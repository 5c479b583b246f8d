/*
 * Bundles a device's core capability set and its advanced-option capabilities into one value-equal
 * record.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

public sealed record DeviceCapabilities(DeviceCaps Caps, DeviceAdvancedOptionsCaps AdvancedOptions);
