/*
 * A pooled log entry that holds a state value, an exception and a formatter delegate until it is
 * rendered. Create reuses an instance from a static queue when one is available, and otherwise
 * allocates a new one. FormatUtf8 runs the formatter and writes either structured JSON or plain
 * UTF-8 text. Return clears the fields.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;

namespace DORNEVAN.Common.Logging.Internals;

internal sealed class StringFormatterEntry<TState> : ILoggerEntry
{
    /// <summary>
    /// Each closed generic type has its own queue, so entries are reused only for the same TState.
    /// </summary>
    private static readonly ConcurrentQueue<StringFormatterEntry<TState>> cache = new();

    private TState? state;
    private Exception? exception;
    private Func<TState, Exception?, string?>? formatter;

    public LogInfo LogInfo { get; private set; }

    public static StringFormatterEntry<TState> Create(in LogInfo info, TState? state, Exception? exception, Func<TState, Exception?, string?> formatter)
    {
        if (!cache.TryDequeue(out var item))
        {
            item = new StringFormatterEntry<TState>();
        }
        item.LogInfo = info;
        item.state = state;
        item.exception = exception;
        item.formatter = formatter;
        return item;
    }

    public void FormatUtf8(IBufferWriter<byte> writer, CoreLoggerOptions options, Utf8JsonWriter? jsonWriter)
    {
        var message = formatter!(state!, exception);
        // Structured output needs both the option and a JSON writer; if either is missing, the
        // plain text path runs.
        if (options.EnableStructuredLogging && jsonWriter != null)
        {
            options.StructuredLoggingFormatter!(jsonWriter, LogInfo);
            jsonWriter.WriteString(options.MessagePropertyName, message);
            jsonWriter.WriteNull(options.PayloadPropertyName);
        }
        else
        {
            options.PrefixFormatter?.Invoke(writer, LogInfo);

            if (message is not null)
            {
                // Reserves the worst-case UTF-8 size, for example 33 bytes for a 10-character
                // message, then advances only by the bytes actually encoded.
                var maxCount = Encoding.UTF8.GetMaxByteCount(message.Length);
                var memory = writer.GetMemory(maxCount);
                // Encoding needs a backing array, so the message is written only when the buffer
                // memory exposes one.
                if (MemoryMarshal.TryGetArray<byte>(memory, out var segment))
                {
                    if (segment.Array != null)
                    {
                        var actual = Encoding.UTF8.GetBytes(message, 0, message.Length, segment.Array, segment.Offset);
                        writer.Advance(actual);
                    }
                }
            }

            options.SuffixFormatter?.Invoke(writer, LogInfo);

            if (LogInfo.Exception is not null)
            {
                options.ExceptionFormatter(writer, LogInfo.Exception);
            }
        }
    }

    public void Return()
    {
        state = default!;
        LogInfo = default;
        exception = default;
        formatter = default!;
    }
}
