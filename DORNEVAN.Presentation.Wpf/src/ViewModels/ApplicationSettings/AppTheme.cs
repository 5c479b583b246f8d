/*
 * Describes a selectable theme: a ModernWpf ApplicationTheme value, which may be null, and a
 * display name that follows nameProvider, with changes raised on the main thread. ToString shows
 * the current name.
 */
using System;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using ModernWpf;

namespace DORNEVAN.Presentation.Wpf.ViewModels.ApplicationSettings;

public class AppTheme : IDisposable
{

    public AppTheme(IObservable<string> nameProvider, ApplicationTheme? value)
    {
        Name = PropertyFactory.CreateProxyOneWayPropertyNotifyOnMain(nameProvider);
        Value = value;
    }

    public IObservableOneWayProperty<string> Name { get; }
    
    public ApplicationTheme? Value { get; }

    public bool IsDisposed { get; private set; }
    
    /// <summary>
    /// The IsDisposed guard makes repeated calls do nothing, so Name is disposed once.
    /// </summary>
    public void Dispose()
    {
        if (IsDisposed)
            return;
        Name.Dispose();
        IsDisposed = true;
    }

    public override string ToString() => Name.Value;
}
