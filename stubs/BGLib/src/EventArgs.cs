// Stand-in for the Bluegiga BGLib host library (not served): the event arguments and delegates of the 11 BGAPI
// messages DORNEVAN.Transport.RF.Bluegiga listens to, with the public fields it reads. All fields little-endian on the wire.
namespace Bluegiga.BLE.Events.ATTClient {
    public delegate void AttributeValueEventHandler(object sender, AttributeValueEventArgs e);
    public delegate void FindInformationFoundEventHandler(object sender, FindInformationFoundEventArgs e);
    public delegate void GroupFoundEventHandler(object sender, GroupFoundEventArgs e);
    public delegate void ProcedureCompletedEventHandler(object sender, ProcedureCompletedEventArgs e);

    /// <summary>Event 04/05: an attribute value read, notified or indicated.</summary>
    public class AttributeValueEventArgs(byte connection, ushort atthandle, byte type, byte[] value) : global::System.EventArgs {
        public readonly byte connection = connection;
        public readonly ushort atthandle = atthandle;
        public readonly byte type = type;
        public readonly byte[] value = value;
    }

    /// <summary>Event 04/04: one handle and its type UUID found by find-information.</summary>
    public class FindInformationFoundEventArgs(byte connection, ushort chrhandle, byte[] uuid) : global::System.EventArgs {
        public readonly byte connection = connection;
        public readonly ushort chrhandle = chrhandle;
        public readonly byte[] uuid = uuid;
    }

    /// <summary>Event 04/02: one primary service group (handle range and UUID).</summary>
    public class GroupFoundEventArgs(byte connection, ushort start, ushort end, byte[] uuid) : global::System.EventArgs {
        public readonly byte connection = connection;
        public readonly ushort start = start;
        public readonly ushort end = end;
        public readonly byte[] uuid = uuid;
    }

    /// <summary>Event 04/01: a GATT procedure ended (result 0 = success).</summary>
    public class ProcedureCompletedEventArgs(byte connection, ushort result, ushort chrhandle) : global::System.EventArgs {
        public readonly byte connection = connection;
        public readonly ushort result = result;
        public readonly ushort chrhandle = chrhandle;
    }
}

namespace Bluegiga.BLE.Events.Connection {
    public delegate void DisconnectedEventHandler(object sender, DisconnectedEventArgs e);
    public delegate void StatusEventHandler(object sender, StatusEventArgs e);

    /// <summary>Event 03/04: a connection closed.</summary>
    public class DisconnectedEventArgs(byte connection, ushort reason) : global::System.EventArgs {
        public readonly byte connection = connection;
        public readonly ushort reason = reason;
    }

    /// <summary>Event 03/00: connection status (flags bit 0 connected, bit 2 completed).</summary>
    public class StatusEventArgs(byte connection, byte flags, byte[] address, byte address_type, ushort conn_interval, ushort timeout, ushort latency, byte bonding) : global::System.EventArgs {
        public readonly byte connection = connection;
        public readonly byte flags = flags;
        public readonly byte[] address = address;
        public readonly byte address_type = address_type;
        public readonly ushort conn_interval = conn_interval;
        public readonly ushort timeout = timeout;
        public readonly ushort latency = latency;
        public readonly byte bonding = bonding;
    }
}

namespace Bluegiga.BLE.Events.GAP {
    public delegate void ScanResponseEventHandler(object sender, ScanResponseEventArgs e);

    /// <summary>Event 06/00: an advertising packet or scan response seen while discovering.</summary>
    public class ScanResponseEventArgs(sbyte rssi, byte packet_type, byte[] sender, byte address_type, byte bond, byte[] data) : global::System.EventArgs {
        public readonly sbyte rssi = rssi;
        public readonly byte packet_type = packet_type;
        public readonly byte[] sender = sender;
        public readonly byte address_type = address_type;
        public readonly byte bond = bond;
        public readonly byte[] data = data;
    }
}

namespace Bluegiga.BLE.Responses.ATTClient {
    public delegate void WriteCommandEventHandler(object sender, WriteCommandEventArgs e);

    /// <summary>Response 04/06 to attclient write command.</summary>
    public class WriteCommandEventArgs(byte connection, ushort result) : global::System.EventArgs {
        public readonly byte connection = connection;
        public readonly ushort result = result;
    }
}

namespace Bluegiga.BLE.Responses.GAP {
    public delegate void DiscoverEventHandler(object sender, DiscoverEventArgs e);
    public delegate void EndProcedureEventHandler(object sender, EndProcedureEventArgs e);
    public delegate void SetScanParametersEventHandler(object sender, SetScanParametersEventArgs e);

    /// <summary>Response 06/02 to gap discover.</summary>
    public class DiscoverEventArgs(ushort result) : global::System.EventArgs {
        public readonly ushort result = result;
    }

    /// <summary>Response 06/04 to gap end procedure.</summary>
    public class EndProcedureEventArgs(ushort result) : global::System.EventArgs {
        public readonly ushort result = result;
    }

    /// <summary>Response 06/07 to gap set scan parameters.</summary>
    public class SetScanParametersEventArgs(ushort result) : global::System.EventArgs {
        public readonly ushort result = result;
    }
}
