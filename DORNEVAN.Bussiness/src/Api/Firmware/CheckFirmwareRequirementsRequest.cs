using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.Firmware
{
    /// <summary>
    /// Представляет запрос на получение результата проверки прошивки на соответствие требованиям.
    /// </summary>
    public class CheckFirmwareRequirementsRequest : IQuery<CheckFirmwareRequirementsResponse>
    {
        /// <summary>
        /// Возвращает путь к файлу прошивки.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Возвращает экземпляр класса, определяющего необходимые параметры для запроса.
        /// </summary>
        public Parameters Parameters { get; }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CheckFirmwareRequirementsRequest"/>.
        /// </summary>
        /// <param name="path">Задаёт путь к файлу прошивки.</param>
        /// <param name="parameters">Задаёт экземпляр класса, определяющего необходимые параметры для запроса.</param>
        public CheckFirmwareRequirementsRequest(string path, Parameters parameters)
        {
            // Neither argument is checked, unlike FirmwareModelRequest: a null or blank path and a
            // null parameters object are stored as given.
            Path = path;
            Parameters = parameters;
        }
    }
}
