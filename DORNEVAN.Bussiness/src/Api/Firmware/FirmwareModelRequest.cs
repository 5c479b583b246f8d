namespace DORNEVAN.Bussiness.Api.Firmware
{
    using DORNEVAN.Bussiness.Domain.Firmware;
    using DORNEVAN.Mediator;

    /// <summary>
    /// Представляет запрос о опросе файла формирования модели корректирующей прошивки устройства базовой станции (изделия-приёмника) массового производства.
    /// </summary>
    public sealed class FirmwareModelRequest : IQuery<FirmwareModelResponse>
    {
        /// <summary>
        /// Возвращает полное имя файла корректирующей прошивки для заливки в устройство базовой станции (изделие-приёмник) массового производства.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="FirmwareModelRequest"/>.
        /// </summary>
        /// <param name="path">Полное имя файла корректирующей прошивки для заливки в устройство базовой станции (изделие-приёмник) массового производства.</param>
        /// <exception cref="ArgumentException">Вызывается, если параметр <paramref name="path"/> содержит неверные данные.</exception>
        public FirmwareModelRequest(string path)
        {
            // A null, empty or whitespace-only path throws here (ArgumentNullException for null),
            // so a request never holds a blank path. The file's existence is not checked.
            ArgumentException.ThrowIfNullOrWhiteSpace(path);
            Path = path;
        }
    }
}
