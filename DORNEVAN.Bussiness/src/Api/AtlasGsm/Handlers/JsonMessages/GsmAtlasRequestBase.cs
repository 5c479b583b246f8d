namespace DORNEVAN.Bussiness.Api.AtlasGsm.Handlers.JsonMessages
{
    /// <summary>
    /// Представляет средства базового класса запроса.
    /// </summary>
    internal abstract class GsmAtlasRequestBase
    {
        /// <summary>
        /// Возвращает ключ API, который идентифицирует пользователя, запрашивающего ключ.
        /// </summary>
        public string Apikey { get; }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="GsmAtlasRequestBase"/>.
        /// </summary>
        /// <param name="apiKey">Ключ API, который идентифицирует пользователя, запрашивающего ключ.</param>
        public GsmAtlasRequestBase(string apiKey)
        {
            // The key is stored as given without a null check. It is get-only, so it stays fixed
            // for the life of the request.
            Apikey = apiKey;
        }
    }
}
