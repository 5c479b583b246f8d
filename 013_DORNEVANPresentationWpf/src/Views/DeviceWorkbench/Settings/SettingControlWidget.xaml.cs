using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;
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

    /// <summary>
    /// Setting a new representation also makes it the DataContext, so the label, progress ring and
    /// content bindings in the template resolve against it.
    /// </summary>
    public static DependencyProperty SettingRepresentationProperty =
        DependencyPropertyBuilder<SettingControlWidget, SettingRepresentationalViewModel>
            .Register(nameof(SettingRepresentation))
            .AttachPropertyMetadata()
            .DefaultValue(null)
            .PropertyChanged(
                  static (d, e) =>
                      {
                            // Reference comparison: re-assigning the same view model leaves the
                            // DataContext untouched.
                            if (e.OldValue == e.NewValue)
                          {
                              return;
                          }

                          // A null value clears the DataContext as well.
                          d.DataContext = e.NewValue;
                      }
                )
            .ToDependencyProperty();

    [Bindable(true)]
    public SettingRepresentationalViewModel SettingRepresentation
    {
        get => SettingRepresentationProperty.GetValue<SettingRepresentationalViewModel>(this);
        set => SettingRepresentationProperty.SetValue<SettingRepresentationalViewModel>(this, value);
    }
}
