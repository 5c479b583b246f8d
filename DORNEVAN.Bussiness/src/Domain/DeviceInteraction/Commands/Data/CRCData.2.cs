using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;

/// <summary>
/// Данные по контрольной сумме
/// </summary>
/// <param name="StartAddress">Начальный адрес</param>
/// <param name="EndAddress">Конечный адрес</param>
/// <param name="CRC">Контрольная сумма</param>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public readonly record struct CRCData(uint StartAddress, uint EndAddress, ushort CRC);
