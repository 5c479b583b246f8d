using DORNEVAN.Bussiness.Domain.AtlasGsm;

namespace DORNEVAN.Bussiness.Api.AtlasGsm.Handlers.JsonMessages
{
    /// <summary>
    /// Представляет API-ключ для идентификации групп программного обеспечения, требующих доступа к серверу GSM-Atlas.
    /// </summary>
    internal class RemoteServiceApiKey
    {
        private readonly string apiKey;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="RemoteServiceApiKey" />.
        /// </summary>
        /// <param name="origin">Задаёт группу программного обеспечения, требующую доступа к серверу GSM-Atlas.</param>
        /// <exception cref="NotImplementedException">Вызывается, если значение <paramref name="origin"/> не поддерживается или не реализовано.</exception>
        public RemoteServiceApiKey(ServiceApiKeyOrigin origin)
        {
            // A key exists only for Export, Generic and Autowatch. Any other value, including a
            // combination, throws NotImplementedException here, so no instance is ever created
            // without a key.
            apiKey = origin switch
            {
                ServiceApiKeyOrigin.Generic => "<GENERIC_API_KEY>",
                ServiceApiKeyOrigin.Export => "<EXPORT_API_KEY>",
                ServiceApiKeyOrigin.Autowatch => "<AUTOWATCH_API_KEY>",
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Возвращает текущую строку API-ключа.
        /// </summary>
        public string Value => apiKey;
    }
}
