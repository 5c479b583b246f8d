/*
 * Keeps subscriptions in a doubly linked list whose links live on the subscription objects
 * themselves, with head, tail and Count changed only under one lock. Every add sets the node's
 * Owner to this list; adding a node that already has an Owner throws, as does inserting next to or
 * removing a node owned by another list. Disposing a subscription calls Remove through its Owner.
 * Enumeration walks a copy taken under the lock, so handlers may dispose subscriptions while
 * notifications are being delivered.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DORNEVAN.Mediator.Internal
{
    /// <summary>
    /// Thread-safe doubly-linked list of intrusive nodes.
    /// Nodes are owned by the list (no extra allocations).
    /// </summary>
    internal sealed class NotificationBrokerSubcriptions<TNotification>
        where TNotification : INotification
    {
        /// <summary>
        /// Taken by every mutation and by Snapshot; link and Count updates happen only while it is
        /// held.
        /// </summary>
        private readonly Lock gate = new();

        private NotificationBrokerSubcription<TNotification>? head;
        private NotificationBrokerSubcription<TNotification>? tail;

        /// <summary>
        /// Goes up by one per add, down by one per remove, and back to 0 in Clear; Snapshot also
        /// uses it as the list's initial capacity.
        /// </summary>
        public int Count { get; private set; }

        public NotificationBrokerSubcription<TNotification>? First
        {
            get { return this.head; }
        }

        public NotificationBrokerSubcription<TNotification>? Last
        {
            get { return this.tail; }
        }


        /// <summary>
        /// With A&lt;-&gt;B, AddFirst(N) sets N.Next = A and A.Prev = N, then head = N, giving
        /// N&lt;-&gt;A&lt;-&gt;B; on an empty list N becomes both head and tail.
        /// </summary>
        public void AddFirst(NotificationBrokerSubcription<TNotification> node)
        {
            EnsureUnlinked(node);

            using var _ = gate.EnterScope();
            node.Owner = this;
            node.Prev = null;
            node.Next = head;

            if (head is not null)
                head.Prev = node;
            else
                tail = node;

            head = node;
            Count++;
        }

        /// <summary>
        /// Mirror of AddFirst: with A&lt;-&gt;B, AddLast(N) gives A&lt;-&gt;B&lt;-&gt;N, and on an
        /// empty list N is both head and tail.
        /// </summary>
        public void AddLast(NotificationBrokerSubcription<TNotification> node)
        {
            EnsureUnlinked(node);

            using var _ = gate.EnterScope();
            node.Owner = this;
            node.Next = null;
            node.Prev = tail;

            if (tail is not null)
                tail.Next = node;
            else
                head = node;

            tail = node;
            Count++;
        }

        /// <summary>
        /// Splices node between existing and its successor; when existing is the tail, node becomes
        /// the new tail.
        /// </summary>
        public void AddAfter(NotificationBrokerSubcription<TNotification> existing, NotificationBrokerSubcription<TNotification> node)
        {
            EnsureOwned(existing);
            EnsureUnlinked(node);

            using var _ = gate.EnterScope();
            node.Owner = this;
            node.Prev = existing;
            node.Next = existing.Next;

            if (existing.Next is not null)
                existing.Next.Prev = node;
            else
                tail = node;

            existing.Next = node;
            Count++;
        }

        /// <summary>
        /// Splices node between existing and its predecessor; when existing is the head, node
        /// becomes the new head.
        /// </summary>
        public void AddBefore(NotificationBrokerSubcription<TNotification> existing, NotificationBrokerSubcription<TNotification> node)
        {
            EnsureOwned(existing);
            EnsureUnlinked(node);

            using var _ = gate.EnterScope();
            node.Owner = this;
            node.Next = existing;
            node.Prev = existing.Prev;

            if (existing.Prev is not null)
                existing.Prev.Next = node;
            else
                head = node;

            existing.Prev = node;
            Count++;
        }


        /// <summary>
        /// Joins the neighbours around node; removing the only node leaves head and tail null.
        /// </summary>
        public void Remove(NotificationBrokerSubcription<TNotification> node)
        {
            EnsureOwned(node);

            using var _ = gate.EnterScope();
            if (node.Prev is not null)
                node.Prev.Next = node.Next;
            else
                head = node.Next;

            if (node.Next is not null)
                node.Next.Prev = node.Prev;
            else
                tail = node.Prev;

            node.Prev = null;
            node.Next = null;
            // With Owner null, a later Dispose of the same subscription does nothing and the node
            // may be added again.
            node.Owner = null;
            Count--;
        }

        public void Clear()
        {
            using var _ = gate.EnterScope();
            NotificationBrokerSubcription<TNotification>? cur = head;
            while (cur is not null)
            {
                // Read before the links are cleared; otherwise the walk would stop after the first
                // node.
                NotificationBrokerSubcription<TNotification>? next = cur.Next;
                cur.Prev = null;
                cur.Next = null;
                cur.Owner = null;
                cur = next;
            }
            head = tail = null;
            Count = 0;
        }

        /// <summary>
        /// Being an iterator, this takes the snapshot on the first MoveNext, so nodes removed after
        /// that are still yielded.
        /// </summary>
        public IEnumerator<NotificationBrokerSubcription<TNotification>> GetEnumerator()
        {
            // Yields nodes from head to tail in link order, as captured when enumeration starts.
            foreach (NotificationBrokerSubcription<TNotification> node in Snapshot())
                yield return node;
        }

        /// <summary>
        /// Copying under the lock lets callers iterate and invoke handlers without holding it.
        /// </summary>
        private List<NotificationBrokerSubcription<TNotification>> Snapshot()
        {
            using var _ = gate.EnterScope();
            List<NotificationBrokerSubcription<TNotification>> snapshot = new(Count);
            for (NotificationBrokerSubcription<TNotification>? cur = head; cur is not null; cur = cur.Next)
                snapshot.Add(cur);
            return snapshot;
        }




        private static void EnsureUnlinked(NotificationBrokerSubcription<TNotification> node)
        {
            if (node.Owner is not null)
                throw new InvalidOperationException("Node already attached to subcription list.");
        }

        private void EnsureOwned(NotificationBrokerSubcription<TNotification> node)
        {
            if (!ReferenceEquals(node.Owner, this))
                throw new InvalidOperationException("Node is not attached to this subcription list.");
        }
    }

}
