/*
 * Passes each non-empty chunk of bytes read from a UART peripheral, with no framing, as one whole
 * response to every reply filter whose Applicable check accepts it. No bytes are kept between
 * calls, so a reply split across two reads reaches the filters as two separate responses.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Transport;

using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Decoding;

/// <summary>
/// Represents a default data stream for uart peripherals
/// </summary>
internal sealed class UARTDefaultDataStream : IDataStream
{
    private readonly IReadOnlyList<IReplyFilter> filters;
    private readonly ILogger logger;

    /// <summary>
    /// Initializes new instance of <see cref="UARTDefaultDataStream"/>
    /// </summary>
    public UARTDefaultDataStream(IReadOnlyList<IReplyFilter> filters, ILogger logger)
    {
        this.filters = filters;
        this.logger = logger;
    }

    /// <inheritdoc />
    public void ReceiveData(ReadOnlySpan<byte> bytesRead)
    {
        if (bytesRead.IsEmpty)
        {
            return;
        }

        // The span is copied to an array because a span cannot outlive this call, while the
        // response is handed on to the filters.
        DeviceData response = new(bytesRead.ToArray());
        foreach (IReplyFilter filter in filters)
        {
            if (filter.Applicable(response))
            {
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.ZeroLogDebug("[{1}] Received: {0}", response.Hex, filter.Name);
                }

                filter.Process(response);
            }
        }
    }
}
