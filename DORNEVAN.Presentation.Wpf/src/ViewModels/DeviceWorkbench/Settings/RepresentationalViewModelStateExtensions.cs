namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;

/// <summary>
/// Various extension methods for <see cref="RepresentationDynamicState"/>.
/// </summary>
public static class RepresentationalViewModelStateExtensions
{
    /// <summary>
    /// Determines whether the specified state represents a processing state.
    /// </summary>
    public static bool IsRepresentationAtProcessingState(this RepresentationDynamicState state)
    {
        // Only Loading and Saving count as processing. Every other state returns false.
        return state == RepresentationDynamicState.Loading
               || state == RepresentationDynamicState.Saving;
    }
}
