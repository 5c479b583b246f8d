/*
 * Immutable record of one port: its name, whether it could be opened when it was listed, and its
 * description. Default is a shared entry named UNKNOWN that is marked not accessible.
 */
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Driver.ComPort
{
    public class SerialPortInfo
    {
        public static SerialPortInfo Default { get; } = new SerialPortInfo("UNKNOWN", false, string.Empty);
        public string Name { get; }
        public bool IsAccessible { get; }
        public string Description { get; }

        public SerialPortInfo(string name, bool isAccessible, string description)
        {
            Name = name;
            IsAccessible = isAccessible;
            Description = description;
        }

        /// <summary>
        /// IsAccessible is excluded, so the same port listed before and after another program opens
        /// it still compares equal; GetHashCode uses the same two fields.
        /// </summary>
        public bool Equals(SerialPortInfo? serialPortInfo)
        {
            return serialPortInfo is not null && Name == serialPortInfo.Name && Description == serialPortInfo.Description;
        }

        public override bool Equals([NotNullWhen(true)] object? obj)
        {
            var id = obj as SerialPortInfo;
            return id is not null && Equals(id);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Name, Description);
        }
    }
}
