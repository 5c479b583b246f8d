using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;

/// <summary>
/// Данные сброса
/// </summary>
/// <param name="AfterReflashing">После перепрошивки ?</param>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public readonly record struct StmResetData(bool AfterReflashing);
