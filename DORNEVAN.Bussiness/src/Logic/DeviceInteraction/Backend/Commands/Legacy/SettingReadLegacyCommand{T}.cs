/*
 * Reads one device setting over the legacy get-param exchange, with a bounded number of attempts.
 * The request is encoded once before the loop, and each attempt then asks for a reconnect, sends
 * the encoded bytes, waits for the next queued response and parses it. A failed connect, send or
 * wait moves on to the next attempt, while a cancelled step ends the call at once. The overall
 * operation timeout is checked only at the start of each attempt. Failures come back as Result
 * values rather than being thrown.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Common;
using DORNEVAN.Transport;

using Author.GlobalConf;

using System.Buffers.Binary;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.Legacy
{
  internal readonly partial struct SettingReadLegacyCommand<T>(IglaDevice device) :
    IProtocolCommandWithParameters<SettingReadRequest<T>, SettingReadCommandLegacyParameters, SettingReadResponse<T>>
  {
    private const COMMAND_CODE_UIMP Command = COMMAND_CODE_UIMP.GET_PARAM_COMMAND;
    private const string FinalError = "Maximum retry count reached; no data while processing [{0}] GetParam";
    private const string CancelledError = "Cancelled while processing [{0}] GetParam request";
    private const string OperationTimeoutError = "Timeout while processing [{0}] GetParam request";
    private const string ReconnectionError = "Unable to establish connection to send [{0}] GetParam data";
    private const string SendError = "Unable to send [{0}] GetParam data to device";
    private const string ReceiveNextError = "Unable to receive data from device while waiting for [{0}] GetParam";
    private const string ParsingError = "Unable to parse data for [{0}] GetParam request from device";
    private const string UnauthorizedAccessError = "Unable to get data for [{0}] GetParam, because it's secured or not exists";

    private readonly IglaDevice device = device;

    /// <summary>
    /// Defaults apply when the request leaves them unset: DeviceTimings.Default, a 1500 ms overall
    /// timeout and 2 attempts. With 2 attempts, indices 0 and 1 run, and if both fail at connect,
    /// send or wait, the loop ends and FinalError is returned.
    /// </summary>
    public async ValueTask<Result<SettingReadResponse<T>>> ExecuteAsync(SettingReadRequest<T> request, SettingReadCommandLegacyParameters parameters, CancellationToken ct)
    {
      if (ct.IsCancellationRequested)
        return new OperationCanceledException(ct);

      PARAM_ID parameterId = request.Parameter;
      var deviceTimings = request.GetDeviceTimingsOrDefault(DeviceTimings.Default);
      TimeSpan operationTimeoutValue = request.GetTimeoutOrDefault(TimeSpan.FromMilliseconds(1500));
      int maxRetry = request.GetMaxRetryCountOrDefault(2);
      // The workaround flag selects the encoding with an extra zero byte after the parameter id.
      // The prepared bytes are reused unchanged on every attempt.
      var useNRF7dot2Workaround = parameters.UseNRF7dot2Workaround;
      var preparedCommand = useNRF7dot2Workaround ?
          StatePreparingCommandWithWorkaroundForNRF72(parameters.Source, request) :
          StatePreparingCommand(parameters.Source, request);
      // The overall timeout starts here, after encoding. Because it is only checked between
      // attempts, a step already running is bounded by its own DeviceTimings value, not by this
      // timeout.
      var operationTimeout = new OperationTimeout(operationTimeoutValue);
      for (var currentRetry = 0; currentRetry < maxRetry; ++currentRetry)
      {
        if (ct.IsCancellationRequested)
          return new OperationCanceledException(ct);

        // An infinite timeout skips the expiry check, so only the attempt count and cancellation
        // end the loop.
        if (!operationTimeout.IsInfinite && operationTimeout.IsExpired)
          return new TimeoutException(string.Format(OperationTimeoutError, parameterId));

        var step1 = await StateConnecting(ct);
        if (currentRetry >= maxRetry && !step1)
          return new InvalidOperationException(string.Format(ReconnectionError, parameterId), step1.Exception);
        if (step1.ErrorIs<OperationCanceledException>())
          return new OperationCanceledException(string.Format(CancelledError, parameterId), ct);
        if (!step1)
          continue;

        var step2 = await StateSendingData(preparedCommand, deviceTimings, ct);
        if (currentRetry >= maxRetry && !step2)
          return new InvalidOperationException(string.Format(SendError, parameterId), step2.Exception);
        if (step2.ErrorIs<OperationCanceledException>())
          return new OperationCanceledException(string.Format(CancelledError, parameterId), ct);
        if (!step2)
          continue;

        var step3 = await StateWaitingResult(deviceTimings, ct);
        if (currentRetry >= maxRetry && !step3)
          return new InvalidOperationException(string.Format(ReceiveNextError, parameterId), step3.Exception);
        if (step3.ErrorIs<OperationCanceledException>())
          return new OperationCanceledException(string.Format(CancelledError, parameterId), ct);
        if (!step3)
          continue;

        // The parser receives the same source and request that built the command, so it can
        // interpret the reply for that parameter.
        var step4 = StateParsingResponse(parameters.Source, request, step3.Value);
        // A parsed response is returned at once and ends the retries.
        if (step4.IsSuccess)
          return step4;

        if (currentRetry >= maxRetry && !step4)
          return new InvalidOperationException(string.Format(ParsingError, parameterId), step4.Exception);

        if (step3.ErrorIs<OperationCanceledException>())
          return new OperationCanceledException(string.Format(CancelledError, parameterId), ct);
        if (step3.ErrorIs<NotSupportedException>())
          return new InvalidOperationException(string.Format(UnauthorizedAccessError, parameterId), step4.Exception);
      }

      return new InvalidOperationException(string.Format(FinalError, parameterId));
    }

    /// <summary>
    /// The header carries the source as sender, the request destination as receiver and the
    /// get-param code, and the content is the parameter id alone.
    /// </summary>
    private DeviceData StatePreparingCommand(SOURCE_CODE source, SettingReadRequest<T> request)
    {
      var destination = request.Destination;
      var paramId = request.Parameter;
      var command = new CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_UIMP>, PARAM_ID>(
          header: new(sender: new(source), receiver: new(destination), Command),
          content: paramId);
      return PrepareCommand.FromStruct(device, in command);
    }

    /// <summary>
    /// The header is the same as in the plain encoding, but the content is the parameter id
    /// followed by a single byte set to 0.
    /// </summary>
    private DeviceData StatePreparingCommandWithWorkaroundForNRF72(SOURCE_CODE source, SettingReadRequest<T> request)
    {
      var destination = request.Destination;
      var paramId = request.Parameter;
      var command = new CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_UIMP>, AdditionalData<PARAM_ID, byte>>(
          header: new(sender: new(source), receiver: new(destination), Command),
          content: new(paramId, 0));
      return PrepareCommand.FromStruct(device, in command);
    }

    /// <summary>
    /// Checks cancellation before the reconnect call and passes forceReconnect as false, so the
    /// device decides whether a reconnect is needed.
    /// </summary>
    private ValueTask<Result> StateConnecting(CancellationToken cancellationToken)
    {
      if (cancellationToken.IsCancellationRequested)
        return Result.Cancelled(message: "Setting read procedure has been cancelled", cancellationToken);

      return device.LowLevelDevice.ReconnectAsync(forceReconnect: false, cancellationToken);
    }

    private ValueTask<Result> StateSendingData(
      DeviceData operation,
      DeviceTimings deviceTimings,
      CancellationToken cancellationToken)
    {
      if (cancellationToken.IsCancellationRequested)
        return Result.Cancelled(cancellationToken);

      return device.SendPreparedCommandAsync(operation, deviceTimings.SendTimeout, cancellationToken);
    }

    /// <summary>
    /// Takes whatever response arrives next in the device's response queue within
    /// WaitResponseTimeout. An empty wait becomes an InvalidOperationException, so the calling loop
    /// treats it as a failed attempt and retries.
    /// </summary>
    private async ValueTask<Result<DeviceData>> StateWaitingResult(DeviceTimings deviceTimings, CancellationToken cancellationToken)
    {
      if (cancellationToken.IsCancellationRequested)
        return new OperationCanceledException(cancellationToken);

      var response = await device.Responses.WaitNextAsync(deviceTimings.WaitResponseTimeout, cancellationToken);
      if (!response.HasValue)
        return new InvalidOperationException("No data from device");

      return response.Value;
    }
  }
}
