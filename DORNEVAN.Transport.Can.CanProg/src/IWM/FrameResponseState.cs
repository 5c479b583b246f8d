namespace DORNEVAN.Transport.Can.CanProg.IWM;


/// <summary>
/// Zero means ready. Per the PauseRequest note, L = 15 gives 50 * 15 = 750 ms.
/// </summary>
internal enum FrameResponseState : int
{
    /// <summary>
    /// Значение 0 - устройство готово принимать данные
    /// </summary>
    ReadyToReceive = 0,
    /// <summary>
    /// Значение поля входит в пределы 1 – 15. устанавливает у себя время
    ///принятия данных в интервале 50*L мсек. (0,05 – 0,75sec.)
    /// </summary>
    PauseRequest = 1,
    /// <summary>
    /// Соответствует полю «Прерывание». Принятый и распознанный
    /// программный блок АТ–проверки прерывается в том же состоянии,
    /// результаты не выдаются, не сохраняются.
    /// </summary>
    Interrupt = 2
}
