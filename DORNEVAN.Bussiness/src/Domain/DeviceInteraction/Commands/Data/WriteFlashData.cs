using IglaLib;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data
{
    /// <summary>
    /// Реализует управляющую структуру для задания параметров команды записи во флешь-память устройства.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    public readonly struct WriteFlashData
    {
        /// <summary>
        /// Представляет коллекцию сырых байтов, предназначенных для записи во флешь-память устройства.
        /// </summary>
        private readonly ReadOnlyMemory<byte> Data;

        /// <summary>
        /// Представляет адрес ячейки памяти устройства, с которого требуется начать операцию записи.
        /// </summary>
        public readonly uint StartAddress;

        /// <summary>
        /// Представляет адрес ячейки памяти устройства, до того, который требуется завершить операцию записи.
        /// </summary>
        public readonly uint EndAddress;

        /// <summary>
        /// Представляет размер коллекции сырых байтов во флешь-памяти устройства.
        /// </summary>
        public readonly int Length;

        /// <summary>
        /// Возвращает коллекцию сырых байтов, предназначенных для записи во флешь-память устройства.
        /// </summary>
        public ReadOnlySpan<byte> Bytes
        {
            // Reads through the stored memory. The Length field comes from the span only in the
            // two-argument constructor; when a length or an end address is passed instead, Length
            // and this span can differ.
            [MethodImpl(MethodImplOptions.AggressiveOptimization)]
            get =>
                Data.Span;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="WriteFlashData"/>.
        /// </summary>
        /// <param name="startAddress">Указывает адрес ячейки памяти устройства, с которого требуется начать операцию записи.</param>
        /// <param name="data">Задаёт коллекцию сырых байтов, предназначенных для записи во флешь-память устройства.</param>
        public WriteFlashData(uint startAddress, ReadOnlyMemory<byte> data)
        {
            (StartAddress, EndAddress, Length, Data) = (startAddress, CalculateEndAddress(startAddress, data.Length), data.Length, data);
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="WriteFlashData"/>.
        /// </summary>
        /// <param name="startAddress">Указывает адрес ячейки памяти устройства, с которого требуется начать операцию записи.</param>
        /// <param name="length">Задаёт размер коллекции сырых байтов во флешь-памяти устройства.</param>
        /// <param name="data">Задаёт коллекцию сырых байтов, предназначенных для записи во флешь-память устройства.</param>
        public WriteFlashData(uint startAddress, int length, ReadOnlyMemory<byte> data)
        {
            (StartAddress, EndAddress, Length, Data) = (startAddress, CalculateEndAddress(startAddress, length), length, data);
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="WriteFlashData"/>.
        /// </summary>
        /// <param name="startAddress">Указывает адрес ячейки памяти устройства, с которого требуется начать операцию записи.</param>
        /// <param name="endAddress">Указывает адрес ячейки памяти устройства, до того, который требуется завершить операцию записи.</param>
        /// <param name="data">Задаёт коллекцию сырых байтов, предназначенных для записи во флешь-память устройства.</param>
        public WriteFlashData(uint startAddress, uint endAddress, ReadOnlyMemory<byte> data)
        {
            (StartAddress, EndAddress, Length, Data) = (startAddress, endAddress, CalculateLength(startAddress, endAddress), data);
        }

        /// <summary>
        /// Вычисляет адрес ячейки памяти устройства, до того, который требуется завершить операцию записи, когда известны адрес начала записи и длина, с которой осуществляется запись.
        /// </summary>
        /// <param name="startAddress">Указывает адрес ячейки памяти устройства, с которого требуется начать операцию записи.</param>
        /// <param name="length">Задаёт размер коллекции сырых байтов во флешь-памяти устройства.</param>
        /// <returns>Возвращает адрес ячейки памяти устройства, до того, который требуется завершить операцию записи.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static uint CalculateEndAddress(uint startAddress, int length)
        {
            // The end address is inclusive: it is the address of the last byte. Example: start
            // 0x1000 and length 256 give 0x1000 + 255 = 0x10FF. Without overflow checking, length
            // 0 gives startAddress - 1, and a range that runs past 0xFFFFFFFF wraps around to low
            // addresses.
            return startAddress + (uint)(length - 1);
        }

        /// <summary>
        /// Вычисляет длину, с которой осуществляется запись, когда известны начальный и конечный адреса записи.
        /// </summary>
        /// <param name="startAddress">Указывает адрес ячейки памяти устройства, с которого требуется начать операцию записи.</param>
        /// <param name="endAddress">Указывает адрес ячейки памяти устройства, до того, который требуется завершить операцию записи.</param>
        /// <returns>Возвращает размер коллекции сырых байтов во флешь-памяти устройства.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int CalculateLength(uint startAddress, uint endAddress)
        {
            // This is the inverse of CalculateEndAddress and counts both ends. Example: 0x1000 to
            // 0x10FF gives 0xFF + 1 = 256, and equal addresses give 1. The end address must not be
            // below the start; otherwise the uint difference wraps and the cast yields a
            // meaningless length.
            return (int)(endAddress - startAddress) + 1;
        }
    }
}
