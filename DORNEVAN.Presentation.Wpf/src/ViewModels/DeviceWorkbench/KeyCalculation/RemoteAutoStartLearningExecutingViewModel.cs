using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using DORNEVAN.Mediator;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.KeyCalculation;

/// <summary>
/// Represents a view model for executing remote auto start learning.
/// </summary>
public class RemoteAutoStartLearningExecutingViewModel : AbstractExecutingViewModel {
    /// <summary>
    /// Represents an instance of the <see cref="MediatorService"/> class.
    /// </summary>
    private readonly MediatorService mediator;

    /// <summary>
    /// Initializes a new instance of the <see cref="RemoteAutoStartLearningExecutingViewModel"/> class.
    /// </summary>
    /// <param name="serviceProvider">Service provider.</param>
    public RemoteAutoStartLearningExecutingViewModel(IServiceProvider serviceProvider) {
        if (serviceProvider == null) throw new ArgumentNullException(nameof(serviceProvider));

        // GetService returns null if MediatorService is not registered. The failure would then
        // only surface on first use.
        mediator = serviceProvider.GetService<MediatorService>();
    }

    /// <summary>
    /// Executes the action asynchronously.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>
    /// A task representing the asynchronous operation.
    /// </returns>
    protected override async Task<ModalResult> ExecuteActionAsync(CancellationToken cancellationToken) {
        // Three outcomes are mapped. Success maps to Success, Error maps to Failure, and any other
        // response maps to User1.
        var controlTerminalOpResult = await mediator.AutostartTrainingAsync(cancellationToken);

        if (controlTerminalOpResult == RemoteAutostartTrainingResponse.Success)
            return ModalResult.Success;
        if (controlTerminalOpResult == RemoteAutostartTrainingResponse.Error)
            return ModalResult.Failure;

        // Any response other than Success or Error ends up here.
        return ModalResult.User1;
    }
}
