// Stand-in for the Bluegiga BGLib host library (not served): only what DORNEVAN.Transport.RF.Bluegiga calls.
// Parse() frames the dongle's BGAPI byte stream and raises the 4 responses and 7 events that assembly listens to.
// Packet: [type, length, class, id, payload]; type bit 7 = event (else response), type bits 0-2 = length bits 8-10.
using Bluegiga.BLE.Events.ATTClient;
using Bluegiga.BLE.Events.Connection;
using Bluegiga.BLE.Events.GAP;
using Bluegiga.BLE.Responses.ATTClient;
using Bluegiga.BLE.Responses.GAP;

namespace Bluegiga;

public class BGLib {
    public event AttributeValueEventHandler BLEEventATTClientAttributeValue;
    public event FindInformationFoundEventHandler BLEEventATTClientFindInformationFound;
    public event GroupFoundEventHandler BLEEventATTClientGroupFound;
    public event ProcedureCompletedEventHandler BLEEventATTClientProcedureCompleted;
    public event DisconnectedEventHandler BLEEventConnectionDisconnected;
    public event BLE.Events.Connection.StatusEventHandler BLEEventConnectionStatus;
    public event ScanResponseEventHandler BLEEventGAPScanResponse;
    public event WriteCommandEventHandler BLEResponseATTClientWriteCommand;
    public event DiscoverEventHandler BLEResponseGAPDiscover;
    public event EndProcedureEventHandler BLEResponseGAPEndProcedure;
    public event SetScanParametersEventHandler BLEResponseGAPSetScanParameters;

    private readonly byte[] packet = new byte[4 + 2047];
    private int received;   // bytes of the current packet so far
    private int expected;   // header + payload length, known once 2 bytes are in

    /// <summary>Feeds bytes read from the port; each complete packet is decoded and its event raised.</summary>
    public void Parse(global::System.ReadOnlySpan<byte> bytes) {
        foreach (byte b in bytes) {
            // First byte: message type 0x00 (response) or 0x80 (event), technology bits 3-6 = 0 (BLE).
            if (received == 0 && (b & 0x78) != 0) continue;
            packet[received++] = b;
            if (received == 2) expected = 4 + (((packet[0] & 0x07) << 8) | packet[1]);
            if (received >= 4 && received == expected) {
                received = 0;
                Dispatch(packet[0] & 0x80, packet[2], packet[3], new global::System.ReadOnlySpan<byte>(packet, 4, expected - 4));
            }
        }
    }

    private void Dispatch(int type, byte cls, byte id, global::System.ReadOnlySpan<byte> p) {
        var r = new Reader(p);
        try {
            switch (type, cls, id) {
                case (0x00, 0x06, 0x07): BLEResponseGAPSetScanParameters?.Invoke(this, new SetScanParametersEventArgs(r.U16())); break;
                case (0x00, 0x06, 0x02): BLEResponseGAPDiscover?.Invoke(this, new DiscoverEventArgs(r.U16())); break;
                case (0x00, 0x06, 0x04): BLEResponseGAPEndProcedure?.Invoke(this, new EndProcedureEventArgs(r.U16())); break;
                case (0x00, 0x04, 0x06): BLEResponseATTClientWriteCommand?.Invoke(this, new WriteCommandEventArgs(r.U8(), r.U16())); break;
                case (0x80, 0x06, 0x00):
                    BLEEventGAPScanResponse?.Invoke(this, new ScanResponseEventArgs((sbyte)r.U8(), r.U8(), r.Bytes(6), r.U8(), r.U8(), r.Array()));
                    break;
                case (0x80, 0x03, 0x00):
                    BLEEventConnectionStatus?.Invoke(this, new BLE.Events.Connection.StatusEventArgs(r.U8(), r.U8(), r.Bytes(6), r.U8(), r.U16(), r.U16(), r.U16(), r.U8()));
                    break;
                case (0x80, 0x03, 0x04): BLEEventConnectionDisconnected?.Invoke(this, new DisconnectedEventArgs(r.U8(), r.U16())); break;
                case (0x80, 0x04, 0x01): BLEEventATTClientProcedureCompleted?.Invoke(this, new ProcedureCompletedEventArgs(r.U8(), r.U16(), r.U16())); break;
                case (0x80, 0x04, 0x02): BLEEventATTClientGroupFound?.Invoke(this, new GroupFoundEventArgs(r.U8(), r.U16(), r.U16(), r.Array())); break;
                case (0x80, 0x04, 0x04): BLEEventATTClientFindInformationFound?.Invoke(this, new FindInformationFoundEventArgs(r.U8(), r.U16(), r.Array())); break;
                case (0x80, 0x04, 0x05): BLEEventATTClientAttributeValue?.Invoke(this, new AttributeValueEventArgs(r.U8(), r.U16(), r.U8(), r.Array())); break;
            }
        } catch (global::System.SystemException e) when (e is global::System.IndexOutOfRangeException or global::System.ArgumentOutOfRangeException) {
            // A payload shorter than its fields is dropped.
        }
    }

    /// <summary>Little-endian field reader over one payload.</summary>
    private ref struct Reader(global::System.ReadOnlySpan<byte> span) {
        private global::System.ReadOnlySpan<byte> rest = span;

        public byte U8() { byte v = rest[0]; rest = rest[1..]; return v; }
        public ushort U16() { ushort v = (ushort)(rest[0] | rest[1] << 8); rest = rest[2..]; return v; }
        public byte[] Bytes(int n) { byte[] v = rest[..n].ToArray(); rest = rest[n..]; return v; }
        /// <summary>uint8array: one length byte, then that many bytes.</summary>
        public byte[] Array() => Bytes(U8());
    }
}
