using System.Net.Http.Json;
using DORNEVAN.Bussiness.Api.AtlasGsm.Handlers.JsonMessages;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.AtlasGsm;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Mediator;
using Gress;
using Microsoft.Extensions.Options;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

/// <summary>
/// Has the remote service compute the autostart key of the current device: reads its descriptor id
/// and autostart input data, posts them (data in base64), polls the request's status until done
/// and writes the output data back to the device. Each stage publishes InProgress, then Done,
/// Error or Cancelled; Complete ends a successful run.
/// </summary>
internal sealed class KeyCalculateHandler : IQueryHandler<KeyCalculateRequest, Result>
{
    private static readonly TimeSpan StatusPollInterval = TimeSpan.FromMilliseconds(500);

    private readonly MediatorService mediator;
    private readonly IglaConnectionManager connectionManager;
    private readonly IHttpClientFactory httpClientFactory;
    private readonly IOptions<GsmAtlasSettings> settings;

    public KeyCalculateHandler(MediatorService mediator, IglaConnectionManager connectionManager,
        IHttpClientFactory httpClientFactory, IOptions<GsmAtlasSettings> settings)
    {
        this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        this.httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public async ValueTask<Result> HandleAsync(KeyCalculateRequest request, CancellationToken cancellationToken)
    {
        var stage = CalculationStage.DataRead;
        try
        {
            await StageAsync(stage, StageStatus.InProgress);
            var sessionResult = connectionManager.SessionFromCurrentDevice();
            if (!sessionResult)
            {
                return await StoppedAsync(stage, sessionResult.Exception!);
            }

            var session = sessionResult.Value;
            var idResult = await session.GetAutostartDescriptorId(cancellationToken);
            if (!idResult)
            {
                return await StoppedAsync(stage, idResult.Exception!);
            }

            // A failed read comes back as empty data.
            var input = (await session.GetAutostartIn(cancellationToken)).Value;
            if (input is not { Length: > 0 })
            {
                return await StoppedAsync(stage, new InvalidOperationException("Unable to read autostart input data from device"));
            }

            await StageAsync(stage, StageStatus.Done);

            stage = CalculationStage.WaitingBeforeCalc;
            await StageAsync(stage, StageStatus.InProgress);
            var apiKey = new RemoteServiceApiKey(settings.Value.Origin).Value;
            var client = httpClientFactory.CreateClient(BussinessLayerHostBuilderExtensions.KeyServiceClient);
            var response = await PostAsync(client, "calc", new GsmAtlasCalcRequest(apiKey, idResult.Value, Convert.ToBase64String(input)), cancellationToken);
            while (true)
            {
                if (response.Status == CloneKeyRequestStatus.Error || response.Result != CloneKeyResultCode.Success)
                {
                    return await StoppedAsync(stage, new InvalidOperationException(
                        $"Key service failed the calculation: result {response.Result}{ResultName(response.Result)}, error {response.Error}"));
                }

                if (response.Status is CloneKeyRequestStatus.InProgress or CloneKeyRequestStatus.Done && stage == CalculationStage.WaitingBeforeCalc)
                {
                    await StageAsync(stage, StageStatus.Done);
                    stage = CalculationStage.Calculating;
                    await StageAsync(stage, StageStatus.InProgress);
                }

                if (response.Status == CloneKeyRequestStatus.Done)
                {
                    break;
                }

                await mediator.PublishNotificationAsync(new FlashDeviceProgressStatusNotification(Percentage.FromValue(response.Progress)), CancellationToken.None);
                await mediator.PublishNotificationAsync(new FlashDeviceMessageStatusNotification(response.Status == CloneKeyRequestStatus.Queued
                    ? $"Waiting in the queue: {response.NumberInQueue}"
                    : $"Calculating: {response.Progress}%"), CancellationToken.None);
                await Task.Delay(StatusPollInterval, cancellationToken);
                response = await PostAsync(client, "status", new GsmAtlasStatusRequest(apiKey, response.RequestId), cancellationToken);
            }

            await StageAsync(stage, StageStatus.Done);

            stage = CalculationStage.WriteData;
            await StageAsync(stage, StageStatus.InProgress);
            var writeResult = await session.SetAutostartOut(Convert.FromBase64String(response.OutputData), cancellationToken);
            if (!writeResult)
            {
                return await StoppedAsync(stage, writeResult.Exception!);
            }

            await StageAsync(stage, StageStatus.Done);
            await StageAsync(CalculationStage.Complete, StageStatus.Done);
            return Result.Ok();
        }
        catch (Exception exception)
        {
            // Transport, HTTP status and JSON failures of the service, and the cancelled wait.
            return await StoppedAsync(stage, exception);
        }

        // Status notifications use CancellationToken.None so that the app still gets them after
        // the request token is cancelled.
        async ValueTask<Result> StoppedAsync(CalculationStage failedStage, Exception exception)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                await StageAsync(failedStage, StageStatus.Cancelled);
                await mediator.PublishNotificationAsync(new CalculationCancellationChanged(true), CancellationToken.None);
                return new OperationCanceledException(cancellationToken);
            }

            await StageAsync(failedStage, StageStatus.Error);
            await mediator.PublishNotificationAsync(new FlashDeviceMessageStatusNotification(exception.Message), CancellationToken.None);
            return exception;
        }
    }

    private ValueTask<Result> StageAsync(CalculationStage stage, StageStatus status)
        => mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<CalculationStage>(stage, status), CancellationToken.None);

    private static async Task<GsmAtlasCloneKeyResponse> PostAsync<TRequest>(HttpClient client, string path, TRequest request, CancellationToken cancellationToken)
    {
        using var httpResponse = await client.PostAsJsonAsync(path, request, cancellationToken);
        httpResponse.EnsureSuccessStatusCode();
        return (await httpResponse.Content.ReadFromJsonAsync<GsmAtlasCloneKeyResponse>(cancellationToken))!;
    }

    private static string ResultName(int result) => result switch
    {
        CloneKeyResultCode.KeyNotFound => " (KeyNotFound)",
        CloneKeyResultCode.AlgoNotSupported => " (AlgoNotSupported)",
        _ => string.Empty,
    };
}
