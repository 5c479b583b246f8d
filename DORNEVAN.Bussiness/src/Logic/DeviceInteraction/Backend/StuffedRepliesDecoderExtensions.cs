/*
 * Provides ToUnstuffed as an extension on raw chunk observables, with either a given array pool or
 * ArrayPool<byte>.Shared. It returns a StuffedRepliesDecoder, which unstuffs frames separately for
 * each subscription.
 */
#nullable enable

using System;
using System.Buffers;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal static class StuffedRepliesDecoderExtensions
{
    public static IObservable<byte[]> ToUnstuffed(this IObservable<byte[]> inputObservable, ArrayPool<byte> memoryPool, ILogger logger)
    {
        _ = inputObservable ?? throw new ArgumentNullException(nameof(inputObservable));
        _ = memoryPool ?? throw new ArgumentNullException(nameof(memoryPool));

        return new StuffedRepliesDecoder(memoryPool, inputObservable, logger);
    }

    public static IObservable<byte[]> ToUnstuffed(this IObservable<byte[]> inputObservable, ILogger logger)
    { 
        _ = inputObservable ?? throw new ArgumentNullException(nameof(inputObservable));

        return inputObservable.ToUnstuffed(ArrayPool<byte>.Shared, logger);
    }
}
