/*
 * Turns an observable of raw received chunks into an observable of unstuffed frames. Each
 * subscription creates its own DecodingLogic, so partial frames buffered for one subscriber never
 * mix with another's. Every chunk is logged as upper-case hex and then decoded frame by frame.
 * Source errors and completion pass straight through. Unsubscribing completes the observer and
 * disposes both the source subscription and the decoder buffers.
 */
#nullable enable

using System;
using System.Buffers;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DORNEVAN.Common.Logging;
using DORNEVAN.Common.Text;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal sealed class StuffedRepliesDecoder: IObservable<byte[]>
{
    private readonly IObservable<byte[]> decodedReplies;

    public StuffedRepliesDecoder(ArrayPool<byte> memoryPool, IObservable<byte[]> rawRepliesObservable, ILogger logger)
    {
        _ = memoryPool ?? throw new ArgumentNullException(nameof(memoryPool));
        _ = rawRepliesObservable ?? throw new ArgumentNullException(nameof(rawRepliesObservable));

        this.decodedReplies = Observable.Create<byte[]>(obs =>
        {
            var decodingLogic = new DecodingLogic(memoryPool);

            var subscription = rawRepliesObservable.Subscribe(e =>
            {
                var rawData = e.AsSpan();

                var rawDataHex = HexConverter.ToString(rawData, HexConverter.Casing.Upper);

                logger.ZeroLogDebug("Bytes received: {0}", rawDataHex);

                // Emits only complete frames, each one of the chunk; chunks that end mid-frame
                // produce nothing until their terminating zero arrives.
                for (var result = decodingLogic.DecodeBytes(rawData, out var consumed); result.IsCommandReady;
                     result = decodingLogic.DecodeBytes(rawData, out consumed))
                {
                    obs.OnNext(result.Data);
                    // Drops the bytes up to and including the frame's zero, so the next call
                    // starts after it. When nothing is left, DecodeBytes returns no frame and the
                    // loop ends.
                    rawData = rawData[consumed..];
                }
            }, obs.OnError, obs.OnCompleted);

            return Disposable.Create(() =>
            {
                obs.OnCompleted();

                // The source subscription is disposed before the decoder because DecodeBytes
                // throws ObjectDisposedException once the decoder is disposed.
                subscription.Dispose();
                decodingLogic.Dispose();
            });
        });
    }

    public IDisposable Subscribe(IObserver<byte[]> observer)
    {
        return this.decodedReplies.Subscribe(observer);
    }
}
