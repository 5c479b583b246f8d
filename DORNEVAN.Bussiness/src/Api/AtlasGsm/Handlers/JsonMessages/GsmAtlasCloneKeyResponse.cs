namespace DORNEVAN.Bussiness.Api.AtlasGsm.Handlers.JsonMessages
{
    /// <summary>
    /// Представляет ответ на запрос получения состояния клонирования ключевой пары.
    /// </summary>
    internal class GsmAtlasCloneKeyResponse
    {
        /// <summary>
        /// Возвращает или задаёт уникальный идентификатор запроса, созданный на сервере.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// Возвращает или задаёт код ошибки.
        /// </summary>
        public int Error { get; set; }

        /// <summary>
        /// Возвращает или задаёт текущее состояние выполнения операции.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Возвращает или задаёт позицию запроса в очереди на сервере.
        /// </summary>
        public int NumberInQueue { get; set; }

        /// <summary>
        /// Возвращает или задаёт значение состояния выполнения операции.
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// Возвращает или задаёт код ответа на выполненный запрос.
        /// </summary>
        public int Result { get; set; }

        /// <summary>
        /// Возвращает или задаёт содержимое исходящего файла.
        /// </summary>
        public string OutputData { get; set; }
    }
}
