using System.Collections.Concurrent;
using System.ComponentModel;

namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    /// <summary>
    /// One DataErrorsChangedEventArgs per property name, so raising the event allocates nothing.
    /// </summary>
    public sealed class DataErrorsChangedEventArgsCache
    {
        private readonly ConcurrentDictionary<string, DataErrorsChangedEventArgs> cache = new();

        public static DataErrorsChangedEventArgsCache Instance { get; } = new();

        private DataErrorsChangedEventArgsCache()
        {
        }

        public DataErrorsChangedEventArgs Get(string propertyName)
            => cache.GetOrAdd(propertyName, static name => new DataErrorsChangedEventArgs(name));
    }
}
