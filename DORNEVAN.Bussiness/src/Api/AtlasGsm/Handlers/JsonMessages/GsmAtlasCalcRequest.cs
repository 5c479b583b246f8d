namespace DORNEVAN.Bussiness.Api.AtlasGsm.Handlers.JsonMessages
{
    /// <summary>
    /// Представляет сведения о запросе на создание пары-ключей для устройства массового производства.
    /// </summary>
    internal class GsmAtlasCalcRequest : GsmAtlasRequestBase
    {
        /// <summary>
        /// Возвращает или задаёт дополнительный идентификатор дескриптора устройства массового производства.
        /// </summary>
        public uint DescriptorId { get; set; }

        /// <summary>
        /// Возвращает или задаёт содержимое входящего файла.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="GsmAtlasCalcRequest"/>.
        /// </summary>
        /// <param name="apiKey">Ключ API, который идентифицирует пользователя, запрашивающего ключ.</param>
        /// <param name="descriptorId">Задаёт дополнительный идентификатор дескриптора устройства массового производства.</param>
        /// <param name="inputData">Задаёт содержимое входящего файла.</param>
        public GsmAtlasCalcRequest(string apiKey, uint descriptorId, string inputData) : base(apiKey)
        {
            // Neither value is checked, so null or empty input data is stored and sent exactly as
            // given.
            DescriptorId = descriptorId;
            Data = inputData;
        }
    }
}
