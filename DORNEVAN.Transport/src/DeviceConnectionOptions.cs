using System;
using System.Collections.Generic;

namespace DORNEVAN.Transport
{
    /// <summary>
    /// Represents the device connection options
    /// </summary>
    public class DeviceConnectionOptions
    {
        /// <summary>
        /// Gets the connection options for the remote device
        /// </summary>
        public IDictionary<string, object> Options { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Adds a key-value-pair to the device session
        /// </summary>
        /// <param name="key">The name of the parameter</param>
        /// <param name="value">The value of the paramter</param>
        /// <returns>Returns <see cref="DeviceConnectionOptions"/>; otherwise occurs an exception</returns>
        /// <exception cref="ArgumentException">If the key is null, empty or whitespace string; otherwise occurs an exception</exception>
        /// <exception cref="ArgumentNullException">If the value is null; otherwise occurs an exception</exception>
        public DeviceConnectionOptions AddSessionParameter(string key, object value)
        {
            // Keys must be non-blank and values non-null. A duplicate key makes Dictionary.Add
            // throw ArgumentException.
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentException("Invalid key: cannot be null, empty or whitespace");
            if (value == null) throw new ArgumentNullException(nameof(value));
            Options.Add(key, value);
            return this;
        }
    }
}
