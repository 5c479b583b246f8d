namespace DORNEVAN.Bussiness.Api.Firmware
{
    using DORNEVAN.Bussiness.Domain.Firmware;

    /// <summary>
    /// Представляет ответ с информацией о типе и содержимом прошивки.
    /// </summary>
    public sealed class FirmwareModelResponse : ValidatableResponse
    {
        /// <summary>
        /// Возвращает тип прошивки.
        /// </summary>
        public FirmwareType Type { get; }

        /// <summary>
        /// Возвращает модель прошивки.
        /// </summary>
        public BaseFirmwareModel Firmware { get; }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="FirmwareModelResponse"/>.
        /// </summary>
        /// <param name="validation">Задаёт экземпляр класса результатов проверки прошивки.</param>
        /// <param name="type">Задаёт тип прошивки.</param>
        /// <param name="firmware">Задаёт модель прошивки.</param>
        public FirmwareModelResponse(FirmwareValidation validation, FirmwareType type, BaseFirmwareModel firmware) : base(validation)
        {
            // Type is stored separately rather than derived from Firmware. Both values are kept
            // exactly as passed.
            Type = type;
            Firmware = firmware;
        }
    }
}
