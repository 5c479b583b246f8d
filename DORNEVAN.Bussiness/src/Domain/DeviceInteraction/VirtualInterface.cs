/*
 * Virtual interfaces and their mapping to physical links. Bluegiga maps to Bluetooth and the STM
 * virtual COM port maps to USB. No virtual interface maps to CanBus.
 */
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    public enum VirtualInterface
    {
        BluegigaBluetooth,
        StmVirtualComPort,
    }

    public static class VirtualInterfaceExtensions
    {
        public static PhysicalInterface ConverterToPhysical(this VirtualInterface self)
        {
            switch (self)
            {
                case VirtualInterface.BluegigaBluetooth:
                    return PhysicalInterface.Bluetooth;

                case VirtualInterface.StmVirtualComPort:
                    return PhysicalInterface.Usb;

                // Reached only by values outside the enum, such as a cast integer.
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
