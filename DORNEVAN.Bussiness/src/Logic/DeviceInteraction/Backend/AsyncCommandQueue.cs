using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Transport;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

// Очередь ответов на команды.
// Команды, запросившие ответ от устройства, асинхронно ожидают его появления в этой очереди.

/// <summary>
/// Очередь команд и ответов с поддержкой асинхронного ожидания и потокобезопасными операциями
/// </summary>
internal sealed class AsyncCommandQueue : ICommandResponseQueue
{
    /// <summary>
    /// Filled by CommandReplyFilter.Process with every valid non-event reply. Commands waiting for
    /// a response take items from here in arrival order.
    /// </summary>
    private readonly ConcurrentQueue<DeviceData> queue = new();
    /// <summary>
    /// Enqueue sets this only after the item is in the queue, so a waiter that sees the signal
    /// finds the item on its next TryDequeue. A fast-path dequeue leaves the signal untouched, and
    /// the loops always try the queue before looking at the signal.
    /// </summary>
    private readonly InterlockedManualResetEvent queueAddedEvent = new(initialState: false);

    /// <summary>
    /// Сбрасывает состояние очереди, удаляя все элементы
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Reset()
    {
        // Only items are dropped; the added signal keeps whatever state it had.
        queue.Clear(); // Очищает всю очередь
    }

    /// <summary>
    /// Добавляет элемент в очередь
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Enqueue(DeviceData item)
    {
        // AsyncCommandQueue.Enqueue() получает ответ
        queue.Enqueue(item);

        // Сигнализируем что данные добавлены
        queueAddedEvent.Set();
    }

    /// <summary>
    /// Асинхронно ожидает появления элемента в очереди
    /// </summary>
    /// <param name="cancellationToken">Токен отмены операции</param>
    /// <returns>
    /// Возвращает <see cref="OptionalValue{T}" />: пустое значение,
    /// если операция была отменена, иначе - элемент из очереди
    /// </returns>
    /// <remarks>
    /// Пока очередь пуста и событие добавления не сигнализировано, выполняется
    /// спиновое ожидание, а когда очередной спин привёл бы к уступке потока - <see cref="Task.Yield" />.
    /// </remarks>
    public async ValueTask<OptionalValue<DeviceData>> WaitNextAsync(CancellationToken cancellationToken)
    {
        // Проверка токена отмены
        if (cancellationToken.IsCancellationRequested)
            return OptionalValue.None<DeviceData>();

        // Быстрая проверка
        if (queue.TryDequeue(out DeviceData result))
            return OptionalValue.Some(result);

        // Ожидание через SpinWait
        SpinWait spinWait = default;

        // Ожидаем пока не появится новый элемент в очереди
        while (!cancellationToken.IsCancellationRequested)
        {
            if (queue.TryDequeue(out result))
            {
                // Очищаем сигнал, как только нашли элемент
                queueAddedEvent.Reset();
                return OptionalValue.Some(result);
            }

            // Если событие не сигнализировано, продолжаем spin-ожидание
            if (!queueAddedEvent.TryWaitOnce())
            {
                // Busy-spin while SpinWait would still spin in place. Once the next spin would
                // yield, Task.Yield hands the thread back to the scheduler so a long wait does not
                // hold it.
                if (!spinWait.NextSpinWillYield)
                {
                    spinWait.SpinOnce();
                }
                else
                {
                    await Task.Yield();
                }
            }
        }

        // Cancellation ends the wait with an empty value, and no OperationCanceledException is
        // thrown.
        return OptionalValue.None<DeviceData>();
    }

    /// <summary>
    /// Асинхронно ожидает появления элемента в очереди с таймаутом
    /// </summary>
    /// <param name="timeout">Максимальное время ожидания</param>
    /// <param name="cancellationToken">Токен <see cref="CancellationToken" /> для досрочной отмены операции</param>
    /// <returns>
    /// Возвращает <see cref="OptionalValue{T}" />:
    /// <list type="bullet">
    ///   <item>
    ///     <description>пустое значение при таймауте или отмене;</description>
    ///   </item>
    ///   <item>
    ///     <description>элемент при успешном ожидании.</description>
    ///   </item>
    /// </list>
    /// </returns>
    /// <remarks>
    /// Пока не истёк таймаут, очередь пуста и событие добавления не сигнализировано, выполняется
    /// спиновое ожидание, а когда очередной спин привёл бы к уступке потока - <see cref="Task.Yield" />.
    /// </remarks>
    public async ValueTask<OptionalValue<DeviceData>> WaitNextAsync(TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        // Проверка отмены токен
        if (cancellationToken.IsCancellationRequested)
            return OptionalValue.None<DeviceData>();

        // Быстрая проверка
        if (queue.TryDequeue(out DeviceData result))
            return OptionalValue.Some(result);

        // Ожидание через SpinWait
        SpinWait spinWait = default;

        // Ожидание с таймаутом
        OperationTimeout currentTimeout = new(timeout);

        // The timeout is checked only between iterations, so the wait can run past it by one spin
        // or one Task.Yield resumption.
        while (!currentTimeout.IsExpired && !cancellationToken.IsCancellationRequested)
        {
            if (cancellationToken.IsCancellationRequested)
                return OptionalValue.None<DeviceData>();

            // Пробуем забрать ответ
            if (queue.TryDequeue(out result))
            {
                // Очищаем сигнал, как только нашли элемент
                queueAddedEvent.Reset();
                return OptionalValue.Some(result);
            }

            // Если событие не сигнализировано, продолжаем spin-ожидание
            if (!queueAddedEvent.TryWaitOnce())
            {
                if (!spinWait.NextSpinWillYield)
                {
                    spinWait.SpinOnce();
                }
                else
                {
                    await Task.Yield();
                }
            }
        }

        // Timeout and cancellation both yield an empty value, so a caller cannot tell them apart
        // from the result alone.
        return OptionalValue.None<DeviceData>();
    }
}
