/*
 * Routes each decoded device reply to the first filter, in list order, whose Applicable accepts
 * it, and logs the reply as hex with that filter's name before Process runs. Replies that no
 * filter accepts, including every reply when the list is empty, are only logged. The constructor
 * makes the subscription and Dispose ends it; Dispose runs once and ignores later calls.
 */
using DORNEVAN.Common.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    internal sealed class IglaDeviceRepliesManager : IDisposable
    {
        private readonly IDisposable decodedRepliesDisposable;

        public bool IsDisposed { get; private set; }

        public IglaDeviceRepliesManager(IObservable<byte[]> decodedObservable,
            IReadOnlyList<IReplyCustomFilter> filters,
            ILogger<IglaDeviceRepliesManager> logger)
        {
            if (decodedObservable == null)
            {
                throw new ArgumentNullException(nameof(decodedObservable));
            }
            if (filters == null)
            {
                throw new ArgumentNullException(nameof(filters));
            }
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            decodedRepliesDisposable = decodedObservable.Subscribe(e =>
            {
                ReadOnlySpan<byte> buffer = e.AsSpan();
                // The hex text is built once per reply, before filtering, because both log paths
                // use it.
                var strBuffer = DORNEVAN.Common.Text.HexConverter.ToString(buffer);
                if (filters.Count > 0)
                {
                    foreach (var filter in filters)
                    {
                        if (filter.Applicable(buffer))
                        {
                            logger.ZeroLogDebug("[{1}] Received: {0}", strBuffer, filter.Name);

                            filter.Process(e);
                            // Returning here keeps later filters from seeing a reply that is
                            // already handled, and skips the no-filter log.
                            return;
                        }
                    }
                }

                logger.ZeroLogDebug("No suitable filter found for: {0}", strBuffer);
            });
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            OnDisposing(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        private void OnDisposing(bool disposing)
        {
            decodedRepliesDisposable.Dispose();
        }
    }
}
