namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    /// <summary>
    /// A value that validation may mark as wrong.
    /// </summary>
    public interface IHasErrors
    {
        bool HasErrors { get; }
    }
}
