/*
 * Discovers the characteristics of a connected device through the module's native BGLib events and
 * caches one handle per characteristic type for later lookups. DiscoverCharacteristicsAsync first
 * calls FindGroupsAsync to get handle ranges, then calls FindAttributesAsync for each range and
 * walks the returned attributes in order to build CharacteristicHandle entries. Both find methods
 * follow the same pattern. They subscribe to the disconnect, item-found and procedure-completed
 * events, send a prepared command, and await a TaskCompletionSource that the handlers complete.
 * The lookup methods first check a per-thread last-used entry and then fall back to the
 * dictionary, updating that entry on a dictionary hit.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using Bluegiga.BLE.Events.ATTClient;
using Bluegiga.BLE.Events.Connection;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal sealed class CharacteristicsCache
{
    private readonly BluegigaModuleConnection moduleConnection;
    /// <summary>
    /// Holds at most one handle per type, because TryAdd rejects a second characteristic of a type
    /// already present, and that rejection aborts discovery.
    /// </summary>
    private readonly Dictionary<CharacteristicType, CharacteristicHandle> characteristics = [];
    /// <summary>
    /// Each thread starts with CharacteristicHandle.Unknown, so its first lookup of any real type
    /// always goes to the dictionary.
    /// </summary>
    private readonly ThreadLocal<CharacteristicHandle> lastRecentlyUsed = new(() => CharacteristicHandle.Unknown);

    public CharacteristicsCache(BluegigaModuleConnection moduleConnection, ILogger logger)
    {
        this.moduleConnection = moduleConnection ?? throw new ArgumentNullException(nameof(moduleConnection));
    }

    /// <summary>
    /// Errors are returned as failed Results rather than thrown, and the method stops at the first
    /// one. Entries added before a failure stay in the dictionary. Cancellation is checked before
    /// every group and every attribute.
    /// </summary>
    public async ValueTask<Result> DiscoverCharacteristicsAsync(byte connection, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        var findGroupsResult = await FindGroupsAsync(connection, cancellationToken).ConfigureAwait(false);
        if (!findGroupsResult)
        {
            return new InvalidOperationException("Failed to find groups for current device", findGroupsResult.Exception);
        }

        foreach (var group in findGroupsResult.Value)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new OperationCanceledException(cancellationToken);
            }


            var findResult = await FindAttributesAsync(connection, group, cancellationToken)
                                  .ConfigureAwait(false);
            if (!findResult)
            {
                return new InvalidOperationException("Failed to find attributes for device", findResult.Exception);
            }

            // This is per-group walk state. characteristicFound means the next unmatched attribute
            // is a characteristic value, and currentCharacteristic is the handle that a following
            // client-config attribute attaches to.
            var characteristicFound = false;
            CharacteristicHandle? currentCharacteristic = null;
            foreach (var attr in findResult.Value)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return new OperationCanceledException(cancellationToken);
                }


                // Service attributes are skipped without changing the walk state.
                if (attr.Uuid.SequenceEqual(BledConstants.ServiceUuid))
                {
                    continue;
                }


                // A declaration ends the previous characteristic and marks the next unmatched
                // attribute as its value. For example, with [declaration, value 0x0010, client
                // config 0x0011], the value becomes the current handle 0x0010 and 0x0011 becomes
                // its CCC handle.
                if (attr.Uuid.SequenceEqual(BledConstants.CharacteristicUuid))
                {
                    currentCharacteristic = null;

                    characteristicFound = true;
                    continue;
                }


                if (attr.Uuid.SequenceEqual(BledConstants.CharacteristicClientConfigUuid))
                {
                    currentCharacteristic!.CccNativeHandle = attr.Handle;

                    continue;
                }


                // Any other attribute that does not directly follow a declaration is ignored.
                if (!characteristicFound)
                {
                    continue;
                }


                // The flag is cleared below, so only the first attribute after a declaration
                // becomes a handle. The type comes from the attribute's UUID.
                currentCharacteristic = new CharacteristicHandle(ServiceUuid.UuidToCharacteristicType(attr.Uuid),
                                                                 attr.Handle);

                characteristicFound = false;
                // A characteristic that is not acceptable still becomes current, so its
                // client-config handle attaches to an object that is never cached.
                if (!ServiceUuid.AcceptableCharacteristic(attr.Uuid))
                {
                    continue;
                }


                // This fails when the handle is not valid or its type is already cached. Either
                // case ends discovery with an error.
                if (!TryProcessDiscovered(currentCharacteristic))
                {
                    return new InvalidOperationException($"Unable to add another same characteristic [{currentCharacteristic}], since it's already in tree");
                }
            }
        }

        return Result.Ok();
    }

    /// <summary>
    /// Only the cached Ccc values change; nothing is sent to the device. Characteristics without a
    /// CCC are left untouched.
    /// </summary>
    internal void ChangeDisabledNoficationsOnAll()
    {
        foreach (var characteristicToChange in characteristics)
        {
            var characteristic = characteristicToChange.Value;
            if (!characteristic.HasCCC)
            {
                continue;
            }

            characteristic.Ccc = CccValue.None;
        }
    }

    /// <summary>
    /// Unknown is rejected first, because every thread's last-used entry starts with that type and
    /// would otherwise match. Unlike ValidateCharateristicHandle, this does not check IsValid or
    /// Discovered.
    /// </summary>
    public bool HasCharacteristic(CharacteristicType type)
    {
        if (type == CharacteristicType.Unknown)
        {
            return false;
        }

        if (lastRecentlyUsed.Value.Type == type)
        {
            return true;
        }

        if (!characteristics.TryGetValue(type, out var value))
        {
            return false;
        }

        lastRecentlyUsed.Value = value;
        return true;
    }

    /// <summary>
    /// The fast path needs both type and handle to match. The dictionary path requires a valid,
    /// discovered entry and stores it as last-used before comparing handles, so a false result
    /// still leaves it cached for this thread.
    /// </summary>
    public bool ValidateCharateristicHandle(CharacteristicType type, ushort handle)
    {
        var lastUsed = lastRecentlyUsed.Value;
        if (lastUsed.Type == type && lastUsed.Handle == handle)
        {
            return true;
        }

        if (!characteristics.TryGetValue(type, out var value))
        {
            return false;
        }

        if (!value.IsValid)
        {
            return false;
        }

        if (!value.Discovered)
        {
            return false;
        }

        lastRecentlyUsed.Value = value;
        return value.AreEqual(handle);
    }

    /// <summary>
    /// This returns None only when the type was never cached during discovery. A type that differs
    /// from the last-used entry costs one dictionary lookup.
    /// </summary>
    public OptionalValue<CharacteristicHandle> Select(CharacteristicType type)
    {
        var lastUsed = lastRecentlyUsed.Value;
        if (lastUsed.Type == type)
        {
            return OptionalValue.Some(lastUsed);
        }

        if (!characteristics.TryGetValue(type, out var value))
        {
            return OptionalValue.None<CharacteristicHandle>();
        }

        lastRecentlyUsed.Value = value;
        return OptionalValue.Some(value);
    }

    private bool TryProcessDiscovered(CharacteristicHandle handle)
    {
        return handle.IsValid && characteristics.TryAdd(handle.Type, handle);
    }

    /// <summary>
    /// This collects every attribute in the given handle range, in the order the events arrive.
    /// Only a procedure-completed event with a success code finishes the read. A disconnect of this
    /// connection or any other result code fails it, and cancellation ends the wait through
    /// WaitAsync. An empty list is possible.
    /// </summary>
    private async ValueTask<Result<IReadOnlyList<BleAttribute>>> FindAttributesAsync(byte connection, BleMinMaxHandle handle, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        var result = new List<BleAttribute>();
#pragma warning disable CA2000
        // RunContinuationsAsynchronously keeps the awaiting code from resuming inside the BGLib
        // event handler that completes the task.
        var tcs = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
#pragma warning restore CA2000

        // Every handler ignores events for other connection bytes, so discovery on one connection
        // is not completed or failed by another.
        void TaskDisconnectHandler(object? sender, DisconnectedEventArgs e)
        {
            if (e.connection != connection)
            {
                return;
            }

            _ = tcs.TrySetException(new InvalidOperationException($"Disconnected while discovering characteristics, Connection={e.connection}, Reason={ErrorCodeConv.ToString(e.reason)}"));
        }

        void TaskAttributeFoundHandler(object? sender, FindInformationFoundEventArgs e)
        {
            if (e.connection != connection)
            {
                return;
            }

            result.Add(new BleAttribute(e.uuid, e.chrhandle));
        }

        void TaskCompletedHandler(object? sender, ProcedureCompletedEventArgs e)
        {
            if (e.connection != connection)
            {
                return;
            }

            var ec = (BledErrorCodes)e.result;
            if (ec == BledErrorCodes.Success)
            {
                _ = tcs.TrySetResult();
            }
            else
            {
                _ = tcs.TrySetException(new InvalidOperationException(ErrorCodeConv.ToString(ec)));
            }
        }

        var writeBytes = DeviceCommands.PrepareFindAttributesCommand(connection,
                                                                     handle.StartHandle, handle.EndHandle);
        try
        {
            var native = moduleConnection.NativeBGLib;
            // Handlers are attached before the command is sent, so events that arrive right after
            // sending are not lost.
            native.BLEEventConnectionDisconnected += TaskDisconnectHandler;
            native.BLEEventATTClientFindInformationFound += TaskAttributeFoundHandler;
            native.BLEEventATTClientProcedureCompleted += TaskCompletedHandler;

            var sendToDeviceResult = await moduleConnection.SendCommandAsync(writeBytes, cancellationToken)
                                                           .ConfigureAwait(false);
            if (!sendToDeviceResult)
            {
                return new InvalidOperationException("Failed to send attributes discovery request to device",
                                                     sendToDeviceResult.Exception);
            }

            // A faulted task or a cancelled wait becomes a failed Result here instead of an
            // exception.
            var taskResult = await tcs.Task.WaitAsync(cancellationToken).ToResult(true)
                                      .ConfigureAwait(false);
            if (!taskResult)
            {
                return new InvalidOperationException("Failed to complete attributes discivery request",
                                                     taskResult.Exception);
            }

            return result;
        }
        finally
        {
            // Handlers are detached on every exit path, including a send failure, so later
            // procedures do not feed this list or complete this source.
            var native = moduleConnection.NativeBGLib;
            native.BLEEventConnectionDisconnected -= TaskDisconnectHandler;
            native.BLEEventATTClientFindInformationFound -= TaskAttributeFoundHandler;
            native.BLEEventATTClientProcedureCompleted -= TaskCompletedHandler;
        }
    }
    /// <summary>
    /// This reads the primary groups across the device's whole handle range and returns each
    /// group's start and end handle for FindAttributesAsync. It uses the same subscribe, send,
    /// await and unsubscribe sequence and the same connection filtering.
    /// </summary>
    private async ValueTask<Result<IReadOnlyList<BleMinMaxHandle>>> FindGroupsAsync(byte connection, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

#pragma warning disable CA2000
        var taskCompletionSource = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
#pragma warning restore CA2000
        var handles = new List<BleMinMaxHandle>();

        void TaskConnectionDisconnected(object? sender, DisconnectedEventArgs e)
        {
            if (e.connection != connection)
            {
                return;
            }

            // On disconnect, the wait fails with the error text of the disconnect reason.
            taskCompletionSource.TrySetException(new Exception(ErrorCodeConv.ToString(e.reason)));
        }

        void TaskGroupFound(object? sender, GroupFoundEventArgs e)
        {
            if (e.connection != connection)
            {
                return;
            }

            // Each group-found event adds one range, in arrival order.
            handles.Add(new BleMinMaxHandle(e.start, e.end));
        }

        // As in attribute discovery, only a success result completes the read; any other result
        // code fails it.
        void TaskProceduceCompleted(object? sender, ProcedureCompletedEventArgs e)
        {
            if (e.connection != connection)
            {
                return;
            }

            var ec = (BledErrorCodes)e.result;
            if (ec == BledErrorCodes.Success)
            {
                _ = taskCompletionSource.TrySetResult();
            }
            else
            {
                _ = taskCompletionSource.TrySetException(new InvalidOperationException(ErrorCodeConv.ToString(ec)));
            }
        }

        try
        {
            var native = moduleConnection.NativeBGLib;
            var bytes = DeviceCommands.PrepareClientReadPrimaryGroup(connection);

            native.BLEEventConnectionDisconnected += TaskConnectionDisconnected;
            native.BLEEventATTClientGroupFound += TaskGroupFound;
            native.BLEEventATTClientProcedureCompleted += TaskProceduceCompleted;

            var sendToDeviceResult = await moduleConnection.SendCommandAsync(bytes, cancellationToken)
                                                           .ConfigureAwait(false);
            if (!sendToDeviceResult)
            {
                return new InvalidOperationException("Failed to send read primary group command",
                                                     sendToDeviceResult.Exception);
            }

            var taskResult = await taskCompletionSource.Task.WaitAsync(cancellationToken)
                                                       .ToResult(true)
                                                       .ConfigureAwait(false);
            if (!taskResult)
            {
                return new InvalidOperationException("Failed to wait for procedure completion on read primary group command",
                                                     taskResult.Exception);
            }

            return handles;
        }
        finally
        {
            var native = moduleConnection.NativeBGLib;
            native.BLEEventConnectionDisconnected -= TaskConnectionDisconnected;
            native.BLEEventATTClientGroupFound -= TaskGroupFound;
            native.BLEEventATTClientProcedureCompleted -= TaskProceduceCompleted;
        }
    }
}
