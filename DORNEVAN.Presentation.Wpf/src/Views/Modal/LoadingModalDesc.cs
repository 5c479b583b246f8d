using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;

using DORNEVAN.Common;

namespace DORNEVAN.Presentation.Wpf.Views.Modal;

/// <summary>
/// Описание параметров прогресс диалога
/// </summary>
[PublicAPI]
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
public class LoadingModalDesc
{
    /// <summary>
    /// Dlg title text
    /// </summary>
    public IObservable<string> Title { get; }

    /// <summary>
    /// Dlg main text
    /// </summary>
    public IObservable<string> MainText { get; }

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="title">Dlg title text</param>
    /// <param name="mainText">Dlg main text</param>
    public LoadingModalDesc(IObservable<string>? title,
                            IObservable<string>? mainText)
    {
        // A missing observable becomes a single empty string, so views can subscribe without null
        // checks and show blank text.
        Title = title ?? Observable.Return(String.Empty);
        MainText = mainText ?? Observable.Return(String.Empty);
    }
}
