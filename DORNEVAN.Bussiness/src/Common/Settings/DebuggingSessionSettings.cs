namespace DORNEVAN.Bussiness.Common.Settings
{
    /// <summary>
    /// Представляет конфигурационные данные отладки текущего сеанса работы приложения.
    /// </summary>
    public sealed class DebuggingSessionSettings
    {
        /// <summary>
        /// Возвращает или задаёт значение, указывающее, включен ли режим отладки.
        /// </summary>
        public bool EnableDebug { get; set; }

        /// <summary>
        /// Возвращает или задаёт адрес конечной точки отладки.
        /// </summary>
        public string EndpointAddress { get; set; }
    }
}
