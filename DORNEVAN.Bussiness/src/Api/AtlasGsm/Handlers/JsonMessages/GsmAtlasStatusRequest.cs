namespace DORNEVAN.Bussiness.Api.AtlasGsm.Handlers.JsonMessages
{
    /// <summary>
    /// Представляет сведения о запросе на опрос состояния клонирования ключевой пары (исполнение запроса, получение результатов и т.п.).
    /// </summary>
    internal class GsmAtlasStatusRequest : GsmAtlasRequestBase
    {
        /// <summary>
        /// Возвращает или задаёт уникальный идентификатор запроса на создание ключевой пары.
        /// </summary>
        public string RequestId { get; set; }
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="GsmAtlasStatusRequest"/>.
        /// </summary>
        /// <param name="apiKey">Ключ API, который идентифицирует пользователя, запрашивающего ключ.</param>
        /// <param name="requestId">Задаёт уникальный идентификатор запроса на создание ключевой пары.</param>
        public GsmAtlasStatusRequest(string apiKey, string requestId) : base(apiKey)
        {
            // Stored without checking. The value is expected to be the RequestId that a
            // GsmAtlasCloneKeyResponse returned earlier.
            RequestId = requestId;
        }
    }
}
