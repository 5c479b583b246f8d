namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    /// <summary>
    /// For PropertyMode.None, HasFlagFast always returns true.
    /// </summary>
    public static class ReactivePropertyModeExtensions
    {
        /// <summary>
        ///     fast version of HasFlag, not include null check and type check.
        /// </summary>
        public static bool HasFlagFast(this PropertyMode self, PropertyMode mode) => (self & mode) == mode;
    }
}
