/*
 * Converts device bytes to a value of a given type, and back.
 */
using System;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public interface ISettingsHelperConverter
{
    object Convert(byte[] input, Type type);

    byte[] ConvertBack(object input, Type type);
}
