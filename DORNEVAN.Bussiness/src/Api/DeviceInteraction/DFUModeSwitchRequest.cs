/*
 * Query to switch to DFU mode, answered with a plain Result; the private constructor leaves
 * Default as the only way to get an instance.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class DFUModeSwitchRequest : IQuery<Result>
{
    private static readonly DFUModeSwitchRequest _default = new();

    private DFUModeSwitchRequest() { }

    public static DFUModeSwitchRequest Default { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => _default; }
}
