/*
 * Keeps a list of low-level devices whose methods all take one lock object, with lookups by
 * PhysicalAddress and removal that disposes the device. Matching uses PhysicalAddress.Equals,
 * which compares the address bytes, so two device objects with the same address count as one entry
 * in Exists and AddIfNotExist.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace DORNEVAN.Transport.Utils;

public class BlockingDeviceList
{
    public List<ILowLevelDevice> Items { get; }
    public object gate = new object();

    public BlockingDeviceList()
    {
        Items = new List<ILowLevelDevice>();
    }

    public bool Exists(PhysicalAddress address)
    {
        lock (gate)
        {
            foreach (var item in Items)
            {
                if (item.Address.Equals(address))
                    return true;
            }
        }
        return false;
    }

    public bool Exists(ILowLevelDevice device)
    {
        lock (gate)
        {
            foreach (var item in Items)
            {
                if (device.Address.Equals(item.Address))
                    return true;
            }
        }
        return false;
    }

    public ILowLevelDevice FindByAddress(PhysicalAddress address)
    {
        lock (gate)
        {
            foreach (ILowLevelDevice device in Items)
                if (device.Address.Equals(address))
                    return device;
        }
        return null;
    }

    public void Add(ILowLevelDevice device)
    {
        lock (gate)
        {
            Items.Add(device);
        }
    }

    public bool AddIfNotExist(ILowLevelDevice device)
    {
        if (Exists(device)) return false;
        Add(device);
        return true;
    }

    /// <summary>
    /// Disposes the device even when it is not in the list; Remove then finds nothing to remove.
    /// </summary>
    public void DisposeAndRemove(ILowLevelDevice device)
    {
        lock (gate)
        {
            device.Dispose();
            Items.Remove(device);
        }
    }

    public void Clear()
    {
        lock (gate)
        {
            // Walks from the end so each removal does not shift items not yet visited.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                var device = Items[i];
                device.Dispose();
                Items.Remove(device);
            }
        }
    }
}
