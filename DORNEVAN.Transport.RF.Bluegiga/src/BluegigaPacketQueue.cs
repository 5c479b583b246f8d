using System;
using System.Threading;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// A lock-free queue (Single-Linked List) optimized for the <see cref="BluegigaPacket"/> pool.
/// Implements a stub-node algorithm adapted for .NET 9 thread safety semantics.
/// </summary>
internal sealed class BluegigaPacketQueue
{
    /// <summary>
    /// Represents a node within the singly linked list.
    /// </summary>
    private sealed class Node
    {
        /// <summary>
        /// Gets or sets the payload of the node.
        /// The payload is cleared (<c>null</c>) once the node becomes the new 'head' (dummy) node.
        /// </summary>
        public BluegigaPacket? Value;

        /// <summary>
        /// Gets or sets the reference to the next node in the chain.
        /// This field is accessed with <see cref="Volatile"/> semantics during operations to ensure visibility across threads.
        /// </summary>
        public Node? Next;
    }

    /// <summary>
    /// The head of the queue. It points to a "dummy" node.
    /// A reader reads head.Next to find the actual item.
    /// Accessed only by the reading thread (Single Consumer).
    /// </summary>
    private Node head;

    /// <summary>
    /// The tail of the queue. Updated atomically by the writing side.
    /// </summary>
    private Node tail;

    /// <summary>
    /// Checks if the queue is currently empty.
    /// </summary>
    /// <remarks>
    /// This performs a volatile read of the <see cref="Node.Next"/> pointer.
    /// This is an O(1) instantaneous check and thread-safe.
    /// </remarks>
    public bool IsEmpty => Volatile.Read(ref head.Next) == null;

    /// <summary>
    /// Initializes a new instance of the <see cref="BluegigaPacketQueue"/> class.
    /// Head and Tail are initialized to the same dummy node.
    /// </summary>
    public BluegigaPacketQueue()
    {
        // Starting with one shared dummy node means Enqueue always has a tail to link onto and
        // TryDequeue never needs a null check on head.
        head = tail = new Node();
    }

    /// <summary>
    /// Adds an item to the end of the queue.
    /// Thread safety: no locks are used; the tail is swapped atomically.
    /// </summary>
    /// <param name="item">The packet to enqueue.</param>
    public void Enqueue(BluegigaPacket? item)
    {
        // A fresh node per call gives each producer its own node to swap in, so concurrent
        // enqueues never write the same node.
        var newNode = new Node { Value = item };

        // Atomic Exchange: Atomically sets tail to newNode and returns the OLD tail.
        var oldTail = Interlocked.Exchange(ref tail, newNode);

        // Volatile Write: Publishes the link. 
        // Consumers reading head.Next via Volatile.Read are guaranteed to see this write.
        Volatile.Write(ref oldTail.Next, newNode);
    }

    /// <summary>
    /// Removes and returns the item at the beginning of the queue.
    /// Thread safety: Must be called exclusively by the single consumer thread.
    /// </summary>
    /// <param name="result">The dequeued packet, or null if the queue is empty.</param>
    /// <returns>True if an item was dequeued; otherwise, false if the queue is empty.</returns>
    public bool TryDequeue(out BluegigaPacket? result)
    {
        // Volatile Read: Ensures we see all writes done by the producer up to the moment of this read.
        var v = Volatile.Read(ref head.Next);

        // A producer may have swapped the tail but not yet linked oldTail.Next, so an item in
        // flight can read as empty for a moment.
        if (v == null)
        {
            result = null;
            return false;
        }

        // A null result here can still be a real item, because Enqueue accepts null packets; the
        // return value, not the result, tells whether one was taken.
        result = v.Value;

        // Discard the payload reference held by the node.
        // v becomes the new dummy/head node for the next dequeue.
        v.Value = null!;
        // The old dummy is dropped and v takes its place, so the list always keeps exactly one
        // node ahead of the items.
        head = v;

        return true;
    }

    /// <summary>
    /// Clears the queue by repeatedly dequeuing until empty.
    /// </summary>
    public void Clear()
    {
        // Drains only what is linked at each read; items enqueued during the loop may be removed
        // or left behind.
        while (TryDequeue(out _))
        {
        }
    }
}
