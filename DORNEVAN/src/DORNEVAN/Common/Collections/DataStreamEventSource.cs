/*
 * Keeps a lock-guarded list of data streams and passes each byte payload given to Trigger to every
 * stream registered at that moment.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Common.Collections;

public sealed class DataStreamEventSource
{
    private readonly List<IDataStream> dataStreams = new();
    /// <summary>
    /// Every read or change of the stream list below goes through this lock.
    /// </summary>
    private SpinLock gate = new (enableThreadOwnerTracking: true);
    
    public bool Register(IDataStream dataStream)
    {
        ArgumentNullException.ThrowIfNull(dataStream);
        
        using var l = gate.ScopedLock();
        // A stream already in the list is rejected, so it receives each payload only once.
        if (dataStreams.Contains(dataStream)) return false;
        
        dataStreams.Add(dataStream);
        return true;
    }

    public bool Unregister(IDataStream dataStream)
    {
        ArgumentNullException.ThrowIfNull(dataStream);
        
        using var l = gate.ScopedLock();
        return dataStreams.Remove(dataStream);
    }

    public void UnregisterAll()
    {
        using var l = gate.ScopedLock();
        if (dataStreams.Count == 0) return;
        
        dataStreams.Clear();
    }

    public void Trigger(ReadOnlySpan<byte> bytes)
    {
        IDataStream[] copy;
        using (gate.ScopedLock())
        {
            // The streams are copied under the lock and called outside it, so the lock is held
            // briefly and a ReceiveData callback can register or unregister streams.
            copy = dataStreams.ToArray();
        }
        var snapshot = copy.AsSpan();
        var count = snapshot.Length;
        ref var p = ref MemoryMarshal.GetReference(snapshot);
        if (Unsafe.IsNullRef(in p)) return;
        
        if (count == 1)
        {
            p.ReceiveData(bytes);
            return;
        }
        
        for (int i = 0; i < count; i++)
        {
            Unsafe.Add(ref p, i).ReceiveData(bytes);
        }
    }
}
