namespace DORNEVAN.Presentation.Wpf.ViewModels.Update;

/// <summary>
/// Success is 0, so a default UpdateDownloadStatus reads as Success.
/// </summary>
public enum UpdateDownloadStatus
{
    Success,
    Failure,
    CrcCheckFailure,
}

public enum UpdateInstallStatus
{
    Success,
    Failure,
}
