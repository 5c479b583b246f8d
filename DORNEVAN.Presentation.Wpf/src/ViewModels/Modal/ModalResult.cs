namespace DORNEVAN.Presentation.Wpf.ViewModels.Modal;

/// <summary>
/// How a modal step ended; User1 is an outcome the step defines itself. Cancelled is 0: the
/// phone pairing step counts a zero result as not started.
/// </summary>
public enum ModalResult
{
    Cancelled,
    Success,
    Failure,
    User1,
    Fail = Failure,
}
