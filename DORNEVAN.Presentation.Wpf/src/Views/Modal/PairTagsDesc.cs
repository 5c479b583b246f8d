using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;

using DORNEVAN.Common;

namespace DORNEVAN.Presentation.Wpf.Views.Modal;

/// <summary>
/// Описание модала сопряжения метки
/// </summary>
[PublicAPI]
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
public class PairTagsDesc
{
    /// <summary>
    /// Заголовок окна
    /// </summary>
    public IObservable<string> Title { get; }

    /// <summary>
    /// Подзаголовок окна
    /// </summary>
    public IObservable<string> Text { get; }

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="title">Dlg title text</param>
    /// <param name="text">Dlg main text</param>
    public PairTagsDesc(IObservable<string>? title,
                        IObservable<string>? text)
    {
        // Null inputs fall back to one empty string, which keeps subscribers from ever receiving a
        // null observable.
        Title = title ?? Observable.Return(String.Empty);
        Text = text ?? Observable.Return(String.Empty);
    }
}
