/*
 * Disposable stage contract: start it, observe its status changes, read its current stage group,
 * and reset it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench;

public interface IAsyncStage<TStageGroup> : IDisposable
{
    IObservable<StageStatus> StatusChanged { get; }

    TStageGroup CurrentStage { get; }

    ValueTask<StageStatus> StartAsync(bool unscheduled, CancellationToken ct);

    void Reset();
}
