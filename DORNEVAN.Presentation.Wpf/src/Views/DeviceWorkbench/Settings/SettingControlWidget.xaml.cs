/*
 * Shows the editor for one device setting. Assigning SettingRepresentation makes that view model
 * the control's DataContext and replaces the content of SettingDataControlWidget with an editor
 * built by CreateEditor. The editor is chosen from the setting's sidecar details and bound to
 * Data.Value through SettingsHelperConverter, with the details' own converter passed as the
 * parameter.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DORNEVAN.Presentation.Wpf.Converters;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;
using ModernWpf;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceWorkbench.Settings;

/// <summary>
/// Interaction logic for SettingControlWidget.xaml
/// </summary>
public partial class SettingControlWidget
{
	public SettingControlWidget()
	{
		this.InitializeComponent();
	}

    public static DependencyProperty SettingRepresentationProperty =
        DependencyPropertyBuilder<SettingControlWidget, SettingRepresentationalViewModel>
            .Register(nameof(SettingRepresentation))
            .AttachPropertyMetadata()
            .DefaultValue(null)
            .PropertyChanged(
                  static (d, e) =>
                      {
                            // Assigning the same view model again leaves the existing editor and
                            // its bindings untouched instead of rebuilding them.
                            if (e.OldValue == e.NewValue)
                          {
                              return;
                          }

                          // The bindings made in CreateEditor have no explicit source. Their
                          // paths, Data.Value and Sidecar.SettingDetails.*, resolve against this
                          // DataContext, which the editor inherits once it sits inside the content
                          // control.
                          d.DataContext = e.NewValue;
                          d.SettingDataControlWidget.Content = CreateEditor(e.NewValue);
                      }
                )
            .ToDependencyProperty();

    [Bindable(true)]
    public SettingRepresentationalViewModel SettingRepresentation
    {
        get => SettingRepresentationProperty.GetValue<SettingRepresentationalViewModel>(this);
        set => SettingRepresentationProperty.SetValue<SettingRepresentationalViewModel>(this, value);
    }

    /// <summary>
    /// The editor of the setting's bytes (Data): a list to pick from where the details carry items
    /// or values, the minutes/seconds widget for a time span, a text box otherwise. The bytes pass
    /// through the converter the details name, which a XAML binding can't take as its parameter.
    /// </summary>
    private static FrameworkElement? CreateEditor(SettingRepresentationalViewModel? setting)
    {
        // A null setting, or a setting with no details, yields null. That clears the content, so
        // no editor is shown.
        var details = setting?.Sidecar.SettingDetails;
        if (details is null)
            return null;

        if (details is TextSettingsDetails information)
            return new TextBlock { Text = information.Text, TextWrapping = TextWrapping.Wrap };

        // Only these two detail types supply a converter; every other type leaves it null.
        var converter = details switch
        {
            BaseSettingDetails d => d.Converter,
            DynamicListItemSettingDetails<uint> d => d.Converter,
            _ => null
        };
        // With no converter the binding is one-way, so the editor shows the value but never writes
        // edits back. For example, a text setting whose details carry no converter becomes a
        // read-only view of its bytes.
        var data = new Binding("Data.Value")
        {
            Converter = new SettingsHelperConverter(),
            ConverterParameter = converter,
            Mode = converter is null ? BindingMode.OneWay : BindingMode.TwoWay
        };

        (FrameworkElement editor, DependencyProperty property) = details.Type switch
        {
            PresentAsDataType.TimeSpan => ((FrameworkElement)new TimeSpanWidget { HasMinutes = ((TimeSpanDetails)details).HasMinutes }, TimeSpanWidget.ValueProperty),
            PresentAsDataType.List or PresentAsDataType.SecondsFromMilliseconds => (ListOf("Items", "Text.Value", "Value.Value"), Selector.SelectedValueProperty),
            PresentAsDataType.Trigger or PresentAsDataType.BooleanTrigger => (ListOf("Values", null, null), Selector.SelectedValueProperty),
            _ => (new TextBox(), TextBox.TextProperty)
        };
        // The property bound here depends on the editor chosen. For List, picking an item writes
        // that item's Value.Value back through the converter into Data.Value. For TimeSpan, the
        // details must be TimeSpanDetails, or the cast above throws.
        editor.SetBinding(property, data);
        return editor;

        ComboBox ListOf(string items, string? text, string? value)
        {
            // For triggers the display and value paths are null, so each item is both shown and
            // selected as itself.
            var list = new ComboBox { DisplayMemberPath = text, SelectedValuePath = value };
            // The items path is relative to the inherited DataContext, meaning the setting view
            // model, not the details object.
            list.SetBinding(ItemsControl.ItemsSourceProperty, "Sidecar.SettingDetails." + items);
            return list;
        }
    }
}
