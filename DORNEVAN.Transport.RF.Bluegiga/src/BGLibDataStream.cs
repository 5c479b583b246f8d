using DORNEVAN.Common;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// реализует класс для обработки байтовых потоков данных, принятых с приемника
/// </summary>
sealed class BGLibDataStream : IDataStream {

    /// <summary>
    /// приемник
    /// </summary>
    private readonly global::Bluegiga.BGLib bglib;

    /// <summary>
    /// Bytes received here are parsed by the BGLib instance that the connection also holds.
    /// </summary>
    public BGLibDataStream(global::Bluegiga.BGLib bglib) {
        this.bglib = bglib ?? throw new ArgumentNullException(nameof(bglib));
    }

    /// <summary>
    /// прием
    /// </summary>
    /// <param name="bytesRead">байты приемника</param>
    public void ReceiveData(ReadOnlySpan<byte> bytesRead) {
        // Отправляем в BGLib.
        bglib.Parse(bytesRead);
    }
}
