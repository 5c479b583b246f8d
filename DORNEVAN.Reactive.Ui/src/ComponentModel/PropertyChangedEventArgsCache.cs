using System.Collections.Concurrent;
using System.ComponentModel;

namespace DORNEVAN.Reactive.Ui.ComponentModel
{
    /// <summary>
    /// One PropertyChangedEventArgs per property name, so raising the event allocates nothing.
    /// </summary>
    public sealed class PropertyChangedEventArgsCache
    {
        private readonly ConcurrentDictionary<string, PropertyChangedEventArgs> cache = new();

        public static PropertyChangedEventArgsCache Instance { get; } = new();

        private PropertyChangedEventArgsCache()
        {
        }

        public PropertyChangedEventArgs Get(string propertyName)
            => cache.GetOrAdd(propertyName, static name => new PropertyChangedEventArgs(name));
    }
}
