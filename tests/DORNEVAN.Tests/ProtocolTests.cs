using System.Net.NetworkInformation;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Decoding;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines.Generics;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using DORNEVAN.Transport;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>
/// The device protocol of DORNEVAN.Bussiness (UIMP framing, headers, reply parsing), without a transport.
/// </summary>
public sealed class ProtocolTests
{
    private static readonly byte[] StuffingFrame =
        [0x00, 0x00, 0xC1, 0xC1, 0xC1, 0xF8, 0xF8, 0xF8, 0x00, 0xF8, 0xC1, 0x12, 0xF8, 0x00, 0xC1, 0xF8];

    private static byte[] Stuffed(byte[] frame)
    {
        var buffer = new byte[frame.Length * 2];
        return buffer.AsSpan(0, CuckooStuffing.Stuff(buffer, frame)).ToArray();
    }

    [Fact]
    public void CuckooStuffingRoundTripsZeroAndEscapeRuns()
    {
        var stuffed = Stuffed(StuffingFrame);
        Assert.DoesNotContain((byte)0x00, stuffed);

        var unstuffed = new byte[stuffed.Length];
        var length = CuckooStuffing.Unstuff(unstuffed, stuffed);
        Assert.Equal(StuffingFrame, unstuffed.AsSpan(0, length).ToArray());
    }

    [Fact]
    public void StuffedFrameSplitAcrossReadsComesOutWhole()
    {
        var replies = new List<byte[]>();
        var stream = new UARTStuffedDataStream([new CapturingFilter(replies)], NullLogger.Instance);
        byte[] wire = [0x00, .. Stuffed(StuffingFrame), 0x00];

        stream.ReceiveData(wire.AsSpan(0, 7));
        Assert.Empty(replies);
        stream.ReceiveData(wire.AsSpan(7));

        Assert.Equal(StuffingFrame, Assert.Single(replies));
    }

    /// <summary>Two frames read in one chunk both come out of the decoder of unstuffed replies.</summary>
    [Fact]
    public void StuffedRepliesOfOneChunkAllComeOut()
    {
        byte[] wire = [0x00, .. Stuffed(StuffingFrame), 0x00, .. Stuffed([0x01, 0x02, 0x03]), 0x00];
        var replies = new List<byte[]>();

        using var subscription = Observable.Return(wire).ToUnstuffed(NullLogger.Instance).Subscribe(replies.Add);

        Assert.Equal([StuffingFrame, [0x01, 0x02, 0x03]], replies);
    }

    /// <summary>
    /// The session clears the stream before each command: a frame cut off before that leaves nothing behind.
    /// </summary>
    [Fact]
    public void ClearDropsAnInterruptedFrame()
    {
        var replies = new List<byte[]>();
        var stream = new UARTStuffedDataStream([new CapturingFilter(replies)], NullLogger.Instance);
        byte[] wire = [0x00, .. Stuffed(StuffingFrame), 0x00];

        stream.ReceiveData(wire.AsSpan(0, 7));
        stream.Clear();
        stream.ReceiveData(wire);

        Assert.Equal(StuffingFrame, Assert.Single(replies));
    }

    /// <summary>
    /// The first frame a wired device sees: GetParam DEST_DEVICE PARAM_DEVICEID, sent by the name
    /// discoverer through the session, framed for a stuffed USB link; the reply names the type.
    /// </summary>
    [Fact]
    public async Task WiredDeviceIsAskedForItsTypeWithAUimp20GetParam()
    {
        var id = (ushort)PARAM_ID_TYPE.PARAM_DEVICEID;
        var type = (ushort)DEVICE_TYPE.IGLA_X;
        var link = new FakeUsbLink(request => [0x01, 0x03, 0xB1, 0x00, (byte)id, (byte)(id >> 8), 0x25, (byte)type, (byte)(type >> 8)]);
        var device = IglaDevice.Create(link, NullLoggerFactory.Instance);

        var result = await new WiredOnlyDeviceNameDiscoverer(NullLogger.Instance, new FakeEnvironment())
            .DiscoverAsync(device, CancellationToken.None);

        Assert.True(result.IsSuccess);
        // source: client 3 (this program) with the USB interface (1) in bits 5-7; destination 1;
        // GET_PARAM 0x31; group PARAM 0; the id little-endian.
        byte[] request = [0x23, 0x01, 0x31, 0x00, (byte)id, (byte)(id >> 8)];
        byte[] frame = [0x00, .. Stuffed(request), 0x00];
        Assert.Equal(frame, Assert.Single(link.Sent));
        Assert.Equal(DEVICE_TYPE.IGLA_X, device.NRFDeviceType.DeviceType);
        device.Dispose();
    }

    /// <summary>
    /// FOpen's arguments, <c>name\0rb\0</c>, written into a buffer that is not zeroed, as the session's is.
    /// </summary>
    [Fact]
    public void FOpenArgumentsTerminateTheNameAndTheMode()
    {
        var data = Enumerable.Repeat((byte)0xFF, FOpenArguments.OutputBufferSize("a.txt")).ToArray();

        Assert.Equal(9, FOpenArguments.TryWriteData(FOpenMode.ReadBinary, "a.txt", data));
        Assert.Equal("a.txt\0rb\0"u8.ToArray(), data);
    }

    [Fact]
    public void Uimp20GetParamReplyParsesToValueOrNotPresentOrSecured()
    {
        var request = new GetParamV2(new SourcePart(CLIENT_CODE_TYPE.CLIENT_CODE_EXTERNAL_SOFT),
            new DestinationPart(SERVER_CODE_TYPE.SERVER_CODE_CAN_SUBSYSTEM), PARAM_ID_TYPE.PARAM_ID_SERIAL_NUM);
        var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<PARAM_ID_TYPE>, GetSetParamParser<string, AsciiStringParser>, string>(
            new UIMP20HeaderPrepass<PARAM_ID_TYPE>(request.Header), default);
        var id = (ushort)PARAM_ID_TYPE.PARAM_ID_SERIAL_NUM;
        byte[] header = [0x01, 0x03, 0xB1, 0x00, (byte)id, (byte)(id >> 8)];

        Assert.Equal("A1", pipeline.Deserialize([.. header, 0x23, (byte)'A', (byte)'1']).Value);
        Assert.IsType<KeyNotFoundException>(pipeline.Deserialize([.. header]).Exception);
        Assert.IsType<UnauthorizedAccessException>(pipeline.Deserialize([.. header, 0x03, (byte)'A']).Exception);
    }

    [Fact]
    public void Uimp10EraseReplyMapsItsTrgByte()
    {
        var request = new UIMP10Header<COMMAND_CODE_TYPE>(new SourcePart(CLIENT_CODE_TYPE.CLIENT_CODE_EXTERNAL_SOFT),
            new DestinationPart(SERVER_CODE_TYPE.SERVER_CODE_CAN_SUBSYSTEM), COMMAND_CODE_TYPE.CMD_CODE_ERASEFLASH);
        var pipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_TYPE>, EraseFlashParser10>(
            new UIMP10HeaderPrepass<COMMAND_CODE_TYPE>(request), default);
        byte[] header = [0x01, 0x03, 0x11];

        Assert.True(pipeline.Deserialize([.. header, (byte)TRG.ON]).IsSuccess);
        Assert.IsType<NotSupportedException>(pipeline.Deserialize([.. header, (byte)TRG.OFF]).Exception);
        Assert.IsType<InvalidOperationException>(pipeline.Deserialize([.. header, (byte)TRG.ERR]).Exception);
        Assert.IsType<InvalidOperationException>(pipeline.Deserialize([.. header]).Exception);
    }

    /// <summary>A UIMP 2.1 file open answered OK or running has opened the file.</summary>
    [Fact]
    public void Uimp21FileOpenReplyTakesOkAndRunningAsOpened()
    {
        Assert.True(new FileOpenParser21().Execute([(byte)CMD_STATUS.OK]).IsSuccess);
        Assert.True(new FileOpenParser21().Execute([(byte)CMD_STATUS.RUNNING]).IsSuccess);
    }

    private sealed class CapturingFilter(List<byte[]> replies) : IReplyFilter
    {
        public string Name => nameof(CapturingFilter);
        public bool Applicable(DeviceData response) => true;
        public void Process(DeviceData response) => replies.Add(response.AsReadOnlySpan().ToArray());
    }

    private sealed class FakeEnvironment : IEnvironmentService
    {
        public VersionInfo Version => VersionInfo.FromString("1.0.0");
        public ApplicationBranding Branding => default;
        public string ApplicationName => "Tests";
    }

    /// <summary>
    /// A connected, byte-stuffed USB link: what is pushed is kept, and the device's reply (a frame
    /// made from the unstuffed request) goes back to the registered stream stuffed and delimited.
    /// </summary>
    private sealed class FakeUsbLink(Func<byte[], byte[]> reply) : ILowLevelDevice
    {
        private IDataStream? stream;
        public List<byte[]> Sent { get; } = [];

        public IObservable<sbyte> QualityOfSignal => Observable.Never<sbyte>();
        public IAdvertisingDataService AdvertisingData => null!;
        public bool HasVariableRateQualityOfSignal => false;
        public bool HasRSSIQualityOfSignal => false;
        public bool HasPseudoPhysicalAddress => true;
        public sbyte InitialQualityOfSignal => 0;
        public sbyte MinimalQualityOfSignal => 0;
        public sbyte MaximalQualityOfSignal => 0;
        public sbyte OfflineQualityOfSignal => sbyte.MinValue;
        public PHY_IFACE_TYPE DeviceType => PHY_IFACE_TYPE.usb;
        public PhysicalAddress Address { get; } = new([1, 2, 3, 4, 5, 6]);
        public bool IsConnected => true;
        public bool RequiresByteStuffing => true;
        public ILowLevelDeviceManager Manager => null!;

        public ValueTask<Result> ConnectAsync(CancellationToken ct = default) => Result.Ok();
        public ValueTask<Result> DisconnectAsync() => Result.Ok();
        public void RegisterDataStream(IDataStream dataStream) => stream = dataStream;
        public void UnregisterDataStream(IDataStream dataStream) => stream = null;
        public void Dispose() { }

        public ValueTask<Result> PushToUARTAsync(DeviceData bytes, bool hdlcProtocolRequired, TimeSpan timeout, CancellationToken ct)
        {
            var sent = bytes.AsReadOnlySpan().ToArray();
            Sent.Add(sent);
            var request = new byte[sent.Length];
            var length = CuckooStuffing.Unstuff(request, sent.AsSpan(1, sent.Length - 2));
            stream?.ReceiveData([0x00, .. Stuffed(reply(request[..length])), 0x00]);
            return Result.Ok();
        }
    }
}
