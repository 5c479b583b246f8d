namespace DORNEVAN.Presentation.Wpf.ViewModels.Modal;

/// <summary>
/// How a modal step ended; User1 is an outcome the step defines itself.
/// </summary>
public enum ModalResult
{
    Success,
    Failure,
    Cancelled,
    User1,
    Fail = Failure,
}
