using System;
using System.Diagnostics.CodeAnalysis;

using DORNEVAN.Common;
using DORNEVAN.Presentation.Wpf.Controls;

namespace DORNEVAN.Presentation.Wpf.Views.Modal;

/// <summary>
/// Generic desc for modal dialog generation
/// </summary>
[PublicAPI]
public class GenericModalDesc
{
    /// <summary>
    /// Dlg title text binding
    /// </summary>
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public IObservable<string> Title { get; }

    /// <summary>
    /// Dlg icon binding
    /// </summary>
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public IconKinds Icon { get; }

    /// <summary>
    /// Dlg main text binding
    /// </summary>
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public IObservable<string> MainText { get; }

    /// <summary>
    /// Dlg button text binding
    /// </summary>
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public IObservable<string> ButtonText { get; }

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="title"></param>
    /// <param name="icon"></param>
    /// <param name="mainText"></param>
    /// <param name="buttonText"></param>
    public GenericModalDesc(IObservable<string> title,
                            IconKinds icon,
                            IObservable<string> mainText,
                            IObservable<string> buttonText)
    {
        // No null checks are made here, so a null observable is stored as is and only fails when a
        // view subscribes to it.
        Title = title;
        Icon = icon;
        MainText = mainText;
        ButtonText = buttonText;
    }
}
