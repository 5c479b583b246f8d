/*
 * Builds the fixed-layout IWM frames sent over CAN. These are a head frame built from a universal
 * header, responses signalling ready-to-receive, pause or interrupt, and data frames carrying user
 * bytes. Every builder sets the preamble to 255 and a frame kind, and responses also set a flow
 * kind, size 255, a time and a salt.
 */
using Author.GlobalConf;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using DORNEVAN.Transport.Can.CanProg.IWM;

namespace JALTENIX.Client.Igla.Internal.Peripherals.Utils;

[SuppressMessage("Code Style", "IDE0010:Add missing cases", Justification = "<Ожидание>")]
internal static class IWMInteropExtensions
{
    /// <summary>
    /// Used as the preamble value in every frame built here.
    /// </summary>
    private const int MaxPacketsCount = 255;

    // Должно совпадать с прошивкой.
    private const uint DefaultNoSalt = 4294967295;

    /// <summary>
    /// Size and version are cast to ushort, so only the low 16 bits survive; a size of 70000 is
    /// stored as 4464.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IWMFrameHead CreateIWMHead(this ref UniversalHeader self, int size, IWMVersions version) =>
        new()
        {
            Preambule = MaxPacketsCount,
            FrameAndSize = new()
            {
                Frame = (byte)IWMFrameKind.Head,
                Size = (ushort)size
            },
            Source = self.Client,
            Destination = self.Server,
            Command = self.Command,
            Version = (ushort)version
        };

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IWMFrameResponse CreateIWMResponseReadyToReceive(uint salt) =>
        new()
        {
            Preambule = MaxPacketsCount,
            FrameAndFlow = new()
            {
                Frame = (byte)IWMFrameKind.Response,
                Flow = (byte)IWMFrameResponseFlowKind.ReadyToReceive
            },
            Size = 255,
            Time = 0x00,
            Salt = salt
        };

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IWMFrameResponse CreateIWMResponseReadyToReceiveNoSalt() => CreateIWMResponseReadyToReceive(DefaultNoSalt);           // См. описание DefaultNoSalt.

    /// <summary>
    /// Same layout as the ready-to-receive response except for the flow kind and the
    /// caller-supplied pause time.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IWMFrameResponse CreateIWMResponsePause(byte time, uint salt) =>
        new()
        {
            Preambule = MaxPacketsCount,
            FrameAndFlow = new()
            {
                Frame = (byte)IWMFrameKind.Response,
                Flow = (byte)IWMFrameResponseFlowKind.Pause
            },
            Size = 255,
            Time = time,
            Salt = salt
        };

    /// <summary>
    /// Carries no caller salt and a zero time; only the flow kind tells it apart from a no-salt
    /// ready-to-receive response.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IWMFrameResponse CreateIWMResponseInterrupt() =>
        new()
        {
            Preambule = MaxPacketsCount,
            FrameAndFlow = new()
            {
                Frame = (byte)IWMFrameKind.Response,
                Flow = (byte)IWMFrameResponseFlowKind.Interrupt
            },
            Size = 255,
            Time = 0x00,
            Salt = DefaultNoSalt
        };    // См. описание DefaultNoSalt.

    /// <summary>
    /// frameIndex is cast to byte, so indices wrap after 255: index 256 is sent as 0 and 257 as 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IWMFrameData CreateIWMData(int frameIndex, ReadOnlySpan<byte> bytes)
    {
        var res = new IWMFrameData
        {
            PreambuleAndFrame = new IWMFrameDataOnlyPreambuleAndFrame
            {
                Preambule = MaxPacketsCount,
                FrameAndCount = new()
                {
                    Frame = (byte)IWMFrameKind.Data,
                    Count = (byte)frameIndex
                }
            }
        };
        // CopyTo throws ArgumentException if bytes is longer than UserBytes, so callers must split
        // payloads to fit one frame.
        bytes.CopyTo(res.UserBytes);
        return res;
    }
}
