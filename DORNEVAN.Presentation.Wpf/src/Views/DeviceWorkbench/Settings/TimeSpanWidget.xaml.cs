/*
 * A minutes/seconds editor for a TimeSpan. Value binds two-way by default, and HasMinutes shows or
 * collapses the minutes part of the layout.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ModernWpf;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceWorkbench.Settings;

/// <summary>
/// Interaction logic for TimeSpanWidget.xaml
/// </summary>
public partial class TimeSpanWidget
{
	public TimeSpanWidget()
	{
		this.InitializeComponent();
	}

    public static DependencyProperty HasMinutesProperty =
        DependencyPropertyBuilder<TimeSpanWidget, bool>
            .Register(
                  nameof(HasMinutes)
                  )
            .AttachPropertyMetadata()
            .DefaultValue(true)
            .PropertyChanged(OnHasMinutesPropertyChanged)
            .ToDependencyProperty();

    /// <summary>
    /// The default Value is a zero-length span.
    /// </summary>
    private static readonly TimeSpan defaultTimeSpan = new TimeSpan(0);

    /// <summary>
    /// Because Value binds two-way by default, a binding without an explicit Mode still writes
    /// edits back to its source. A change to Value also triggers a re-render.
    /// </summary>
    public static DependencyProperty ValueProperty =
        DependencyPropertyBuilder<TimeSpanWidget, TimeSpan>
            .Register(
                  nameof(Value)
                  )
            .AttachFrameworkPropertyMetadata()
            .DefaultValue(defaultTimeSpan)
            .UpdateSourceWhenPropertyChanged()
            .AddAffectsRenderMetadataOption()
            .AddBindsTwoWayByDefaultMetadataOption()
            .ToDependencyProperty();

    [Bindable(true)]
    public bool HasMinutes
    {
        get => HasMinutesProperty.GetValue<bool>(this);
        set => HasMinutesProperty.SetValue<bool>(this, value);
    }

    [Bindable(true)]
    public TimeSpan Value
    {
        get => ValueProperty.GetValue<TimeSpan>(this);
        set => ValueProperty.SetValue<TimeSpan>(this, value);
    }
        
    private static void OnHasMinutesPropertyChanged(TimeSpanWidget d, DependencyPropertyChangedEventArgs<bool> e)
    {
        var hasMinutes = e.NewValue;

        // The callback acts only on a real change. While HasMinutes keeps its default of true, the
        // minutes panel keeps whatever visibility the XAML gives it.
        if(hasMinutes == e.OldValue)
        {
            return;
        }

        // Collapsed removes the minutes panel from layout entirely, so the seconds part takes its
        // space. Hidden would keep an empty gap instead.
        d.PART_MinutesPanel.Visibility = hasMinutes
           ? Visibility.Visible
           : Visibility.Collapsed;
    }
}
