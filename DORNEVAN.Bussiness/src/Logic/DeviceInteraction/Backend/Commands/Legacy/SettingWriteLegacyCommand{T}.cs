/*
 * Typed form of the legacy set-param write. The request supplies its encoded value through
 * GetDataForCommand, and the reply's value is turned into T instead of being returned as bytes.
 * The loop is the same as in the untyped write: check cancellation and the overall timeout,
 * reconnect only when disconnected, send the prepared buffer, then wait for the next queued reply.
 * A failed reconnect or send, or a wait with no value, moves on to the next attempt, and a secured
 * or missing parameter ends the call with an error.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Common;

using Author.GlobalConf;


namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.Legacy
{
  internal readonly struct SettingWriteLegacyCommand<T>(IglaDevice device) :
    IProtocolCommandWithParameters<
      SettingWriteRequest<T>,
      GenericCommandParameters,
      SettingWriteResponse<T>>
  {
    private const string OperationTimeoutError = "Timeout while processing [{0}] Get/SetParam request";
    private const string ReconnectionError = "Unable to establish connection to send [{0}] Get/SetParam data";
    private const string SendError = "Unable to send [{0}] Get/SetParam data to device";
    private const string ReceiveNextError = "Unable to receive data from device while waiting for [{0}] Get/SetParam";

    private readonly IglaDevice device = device;

    /// <summary>
    /// Defaults are DeviceTimings.Default, a 1500 ms overall timeout and 2 attempts. With the
    /// default count, a failed send followed by an empty wait exhausts the attempts and returns the
    /// final error.
    /// </summary>
    public async ValueTask<Result<SettingWriteResponse<T>>> ExecuteAsync(SettingWriteRequest<T> request, GenericCommandParameters parameters, CancellationToken ct)
    {
      if (ct.IsCancellationRequested)
        return new OperationCanceledException(ct);

      var parameterId = request.Parameter;
      var deviceTimings = request.GetDeviceTimingsOrDefault(DeviceTimings.Default);
      TimeSpan operationTimeoutValue = request.GetTimeoutOrDefault(TimeSpan.FromMilliseconds(1500));
      int maxRetry = request.GetMaxRetryCountOrDefault(2);
      var command = new SetParamV1(
        new(parameters.Source),
        new(request.Destination),
        parameterId);

      // The request's value bytes are appended after the set-param command struct once, so every
      // attempt resends the same buffer.
      var preparedCommand = PrepareCommand.FromStructAndAdditionalData(device, in command, request.GetDataForCommand());
      var queue = device.Responses;
      var operationTimeout = new OperationTimeout(operationTimeoutValue);

      for (var currentRetry = 0; currentRetry < maxRetry; ++currentRetry)
      {
        if (ct.IsCancellationRequested)
          return new OperationCanceledException(ct);

        if (!operationTimeout.IsInfinite && operationTimeout.IsExpired)
          return new TimeoutException(string.Format(OperationTimeoutError, parameterId));

        // The connection state is checked before each attempt, so a link that dropped after a
        // failed send is re-established on the next pass.
        if (!device.Connected)
        {
          var step1 = await device.LowLevelDevice.ReconnectAsync(forceReconnect: false, cancellationToken: ct);
          if (currentRetry >= maxRetry && !step1)
            return new InvalidOperationException(string.Format(ReconnectionError, parameterId));

          if (!step1)
            continue;
        }

        var step2 = await device.SendPreparedCommandAsync(preparedCommand, deviceTimings.SendTimeout, ct);
        if (currentRetry >= maxRetry && !step2)
          return new InvalidOperationException(string.Format(SendError, parameterId));

        if (!step2)
          continue;

        // The wait takes the next reply in the device's shared queue within WaitResponseTimeout.
        var step3 = await queue.WaitNextAsync(deviceTimings.WaitResponseTimeout, ct);
        if (currentRetry >= maxRetry && !step3)
          return new InvalidOperationException();

        // Only a reply that actually arrived is parsed; otherwise the loop goes on to its next
        // attempt.
        if (step3.HasValue)
        {
          var step3Value = step3.Value;

          var unpackedData = step3Value.AsReadOnlySpan().SkipIglaHeader();
          var parser = new GetSetParamResponseParser(unpackedData);
          // Access denial or an unknown parameter is final and is not retried.
          if (parser.IsParamSecuredOrNotExist)
            return new InvalidOperationException(string.Format(ReceiveNextError, parameterId));

          // The value bytes are read back as T.
          return new SettingWriteResponse<T>
          {
            Access = parser.AccessType,
            Type = parser.DataType,
            Data = parser.GetDeserializedData<T>()
          };
        }
      }

      // Returned once all attempts are used without any reply being parsed.
      return new InvalidOperationException("Maximum retry count reached; no data while processing Get/SetParam");
    }
  }
}
