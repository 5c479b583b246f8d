using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Media;

namespace DORNEVAN.Presentation.Wpf.Controls;

/// <summary>
/// Geometry of each icon on a 24x24 grid, found by the icon's key (its Description). Default and
/// unknown keys give an empty geometry.
/// </summary>
public static class IconDataFactory
{
    private static string Circle(double cx, double cy, double r) => $"M{cx - r},{cy} A{r},{r} 0 1 1 {cx + r},{cy} A{r},{r} 0 1 1 {cx - r},{cy} Z ";

    private const string SignalOutline = "M2,22 L22,2 V22 Z M6.8,20 H20 V6.8 Z ";
    private const string FileOutline = "M6,2 H14 L20,8 V22 H4 V2 Z M6,4 V20 H18 V9 H13 V4 Z ";
    private const string Bluetooth = "M11,2 H12 L18,8 L14,12 L18,16 L12,22 H11 V14.5 L7,18.5 L5.6,17 L10.6,12 L5.6,7 L7,5.5 L11,9.5 Z M13,5.5 V10.5 L15.5,8 Z M13,13.5 V18.5 L15.5,16 Z ";
    private const string Slash = "M3,4.4 L4.4,3 L21,19.6 L19.6,21 Z";

    /// <summary>Path data, filled even-odd: a shape inside a hole is filled again.</summary>
    private static readonly Dictionary<string, string> pathData = new()
    {
        ["alert"] = "M12,2 L23,21 H1 Z M11,9 H13 V15 H11 Z M11,17 H13 V19 H11 Z",
        ["alert-outline"] = "M12,2 L23,21 H1 Z M12,6 L19.5,19 H4.5 Z M11,10 H13 V15 H11 Z M11,16 H13 V18 H11 Z",
        ["arrow-left-circle"] = Circle(12, 12, 10) + "M13,7 L8,12 L13,17 V14 H17 V10 H13 Z",
        ["bluetooth"] = Bluetooth,
        ["bluetooth-not-found"] = Bluetooth + Slash,
        ["content-save"] = "M4,3 H17 L21,7 V21 H3 V3 Z M6,5 V9 H15 V5 Z " + Circle(12, 15, 3),
        ["checked"] = "M9,16.2 L4.8,12 L3.4,13.4 L9,19 L21,7 L19.6,5.6 Z",
        ["close-circle-outine"] = Circle(12, 12, 10) + Circle(12, 12, 8) + "M8.5,7.1 L12,10.6 L15.5,7.1 L16.9,8.5 L13.4,12 L16.9,15.5 L15.5,16.9 L12,13.4 L8.5,16.9 L7.1,15.5 L10.6,12 L7.1,8.5 Z",
        ["download"] = "M5,20 H19 V18 H5 Z M19,9 H15 V3 H9 V9 H5 L12,16 Z",
        ["external-link"] = "M14,3 V5 H17.6 L7.8,14.8 L9.2,16.2 L19,6.4 V10 H21 V3 Z M19,19 H5 V5 H12 V3 H3 V21 H21 V12 H19 Z",
        ["key-calculation"] = Circle(7, 12, 4) + Circle(7, 12, 2) + "M11,11 H21 V15 H19 V13 H17 V15 H15 V13 H11 Z",
        ["file"] = "M6,2 H14 L20,8 V22 H4 V2 Z M13,3.5 V9 H18.5 Z",
        ["Folder"] = "M2,4 H10 L12,6 H22 V20 H2 Z",
        ["flashing"] = "M7,2 V13 H10 V22 L17,10 H13 L17,2 Z",
        ["refresh"] = "M17.65,6.35 A8,8 0 1 0 19.73,14 H17.65 A6,6 0 1 1 16.24,7.76 L13,11 H20 V4 Z",
        ["signal-cellular-outline"] = SignalOutline,
        ["signal-cellular-1"] = SignalOutline + "M6.8,20 L10,16.8 V20 Z",
        ["signal-cellular-2"] = SignalOutline + "M6.8,20 L14,12.8 V20 Z",
        ["signal-cellular-3"] = SignalOutline + "M6.8,20 L17,9.8 V20 Z",
        ["settings"] = Circle(12, 12, 8) + Circle(12, 12, 3.5) + "M11,1 H13 V4 H11 Z M11,20 H13 V23 H11 Z M1,11 H4 V13 H1 Z M20,11 H23 V13 H20 Z",
        ["information"] = Circle(12, 12, 10) + "M11,10 H13 V17 H11 Z M11,6 H13 V8 H11 Z",
        ["information-outline"] = Circle(12, 12, 10) + Circle(12, 12, 8) + "M11,10 H13 V17 H11 Z M11,6 H13 V8 H11 Z",
        ["usb"] = "M11,4 H9.5 L12,1 L14.5,4 H13 V15 H16 V10 H15 V7 H19 V10 H18 V17 H13 V18.3 A2,2 0 1 1 11,18.3 Z",
        ["upload"] = "M5,20 H19 V18 H5 Z M9,16 H15 V10 H19 L12,3 L5,10 H9 Z",
        ["bat"] = "M8,4 H10 V2 H14 V4 H16 V22 H8 Z M10,6 V20 H14 V6 Z",
        ["file-download-outline"] = FileOutline + "M11,11 H13 V15 H15 L12,18 L9,15 H11 Z",
        ["file-upload-outline"] = FileOutline + "M11,18 H13 V14 H15 L12,11 L9,14 H11 Z",
        ["reset-tag"] = "M6.35,6.35 A8,8 0 1 1 4.27,14 H6.35 A6,6 0 1 0 7.76,7.76 L11,11 H4 V4 Z",
        ["remove-pair-tag"] = "M2,12 L10,4 H22 V20 H10 Z M11,11 H19 V13 H11 Z",
        ["phone"] = "M7,2 H17 V22 H7 Z M9,4 V18 H15 V4 Z M11,19 H13 V21 H11 Z",
        ["learning-mode"] = "M12,3 L1,9 L12,15 L21,10.1 V17 H23 V9 Z M5,13.2 V17.2 L12,21 L19,17.2 V13.2 L12,17 Z",
        ["silent-mode-tag"] = "M10,20 H14 A2,2 0 0 1 10,20 Z M18,16 V11 A6,6 0 0 0 13.5,5.2 V3 H10.5 V5.2 A6,6 0 0 0 6,11 V16 L4,18 V19 H20 V18 Z " + Slash,
        ["factory-mode"] = "M2,22 V10 L8,14 V10 L14,14 V4 H18 V14 H22 V22 Z",
    };

    private static readonly ConcurrentDictionary<IconKinds, Geometry> cache = new();

    public static Geometry GetGeometry(IconKinds kind) => cache.GetOrAdd(kind, static k =>
    {
        var key = typeof(IconKinds).GetField(k.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description;
        if (key == null || !pathData.TryGetValue(key, out var data))
            return Geometry.Empty;

        var geometry = Geometry.Parse("F0 " + data);
        geometry.Freeze();
        return geometry;
    });
}
