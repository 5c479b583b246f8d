using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Domain.AppUpdate
{
    /// <summary>
    /// Представляет информацию об обновлении программного обеспечения.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// Возвращает или задаёт тип кода брендинга репозитория, в котором находится версия программного обеспечения.
        /// </summary>
        public RepositoryBranding Branding { get; init; }

        /// <summary>
        /// Возвращает или задаёт версию программного обеспечения.
        /// </summary>
        public VersionInfo Version { get; init; }

        /// <summary>
        /// Возвращает или задаёт адрес загрузки установочного файла.
        /// </summary>
        public string File { get; init; }

        /// <summary>
        /// Возвращает или задаёт список изменений программного обеспечения.
        /// </summary>
        public string ChangeLog { get; set; }

        /// <summary>
        /// Возвращает или задаёт последнюю минимально-поддерживаемую версию программного обеспечения.
        /// </summary>
        public VersionInfo MinVersion { get; init; }

        /// <summary>
        /// Возвращает или задаёт значение, указывающее, является ли обязательным обновление для последней минимально-поддерживаемую версию программного обеспечения, или нет.
        /// </summary>
        public bool Mandatory { get; init; }

        /// <summary>
        /// Возвращает или задаёт контрольную сумму загружаемого установочного файла.
        /// </summary>
        public string Checksum { get; init; }

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public UpdateInfo()
        {
        }
    }
}
