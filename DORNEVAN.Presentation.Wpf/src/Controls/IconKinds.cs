/*
 * Icon kinds whose Description attribute holds the string key for each icon. That key is the
 * attribute text as written, not something derived from the member name.
 */
using System.ComponentModel;

namespace DORNEVAN.Presentation.Wpf.Controls;

public enum IconKinds
{
    /// <summary>
    /// The only member without a Description attribute.
    /// </summary>
    Default,
    [Description("alert")]
    Alert,
    [Description("alert-outline")]
    AlertOutline,
    [Description("arrow-left-circle")]
    ArrowLeftCircle,
    [Description("bluetooth")]
    Bluetooth,
    [Description("bluetooth-not-found")]
    BluetoothNotFound,
    [Description("content-save")]
    ContentSave,
    [Description("checked")]
    Checked,
    [Description("close-circle-outine")]
    CloseCircleOutline,
    [Description("download")]
    Download,
    [Description("external-link")]
    ExternalLink,
    [Description("key-calculation")]
    KeyCalculation,
    [Description("file")]
    File,
    /// <summary>
    /// Unlike the other keys, this one starts with a capital letter.
    /// </summary>
    [Description("Folder")]
    Folder,
    [Description("flashing")]
    Flashing,
    [Description("refresh")]
    Refresh,
    /// <summary>
    /// This key does not follow the member name: SignalCellularNone maps to
    /// signal-cellular-outline.
    /// </summary>
    [Description("signal-cellular-outline")]
    SignalCellularNone,
    [Description("signal-cellular-1")]
    SignalCellular1,
    [Description("signal-cellular-2")]
    SignalCellular2,
    [Description("signal-cellular-3")]
    SignalCellular3,
    [Description("settings")]
    Settings,
    [Description("information")]
    Information,
    [Description("information-outline")]
    InformationOutline,
    [Description("usb")]
    Usb,
    [Description("upload")]
    Upload,
    [Description("bat")]
    Bat,
    [Description("file-download-outline")]
    FileDownloadOutline,
    [Description("file-upload-outline")]
    FileUploadOutline,
    [Description("reset-tag")]
    ResetTag,
    [Description("remove-pair-tag")]
    RemovePairTag,
    [Description("phone")]
    Phone,
    [Description("learning-mode")]
    LearningMode,
    [Description("silent-mode-tag")]
    SilentModeTag,
    [Description("factory-mode")]
    FactoryMode,
}
