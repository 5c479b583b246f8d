using DORNEVAN.Bussiness.Domain.Firmware;

namespace DORNEVAN.Bussiness.Api.Firmware
{
    /// <summary>
    /// Представляет ответ с результатом проверки прошивки на соответствие требованиям.
    /// </summary>
    public class CheckFirmwareRequirementsResponse : ValidatableResponse
    {
        /// <summary>
        /// Возвращает модель, содержащую сведения о результатах проверки файла прошивки.
        /// </summary>
        public BaseCheckFirmwareModel Model { get; }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CheckFirmwareRequirementsResponse"/>.
        /// </summary>
        /// <param name="validation">Задаёт сведения о результатах проверки файла прошивки.</param>
        /// <param name="model">Задаётся объект, содержащий сведения о результатах проверки файла прошивки.</param>
        public CheckFirmwareRequirementsResponse(FirmwareValidation validation, BaseCheckFirmwareModel model) : base(validation)
        {
            // The model is stored as given. The validation result is handled by the base class.
            Model = model;
        }

        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="CheckFirmwareRequirementsResponse"/> в недопустимом состоянии.
        /// </summary>
        /// <param name="validation">Задаёт сведения о результатах проверки файла прошивки.</param>
        /// <returns>Новый экземпляр класса <see cref="CheckFirmwareRequirementsResponse"/>.</returns>
        public static CheckFirmwareRequirementsResponse CreateInvalid(FirmwareValidation validation)
        {
            // Pairs the failed validation with the model from CheckFirmwareModel.CreateInvalid()
            // rather than passing null, so invalid responses are built through the same
            // constructor as valid ones.
            return new CheckFirmwareRequirementsResponse(validation, CheckFirmwareModel.CreateInvalid());
        }
    }
}
