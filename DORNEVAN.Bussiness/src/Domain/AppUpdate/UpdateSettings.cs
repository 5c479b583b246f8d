namespace DORNEVAN.Bussiness.Domain.AppUpdate
{
    /// <summary>
    /// Представляет сведения об конфигурационных параметрах обновления.
    /// </summary>
    public class UpdateSettings
    {
        /// <summary>
        /// Возвращает или задаёт тип репозитория для поиска обновлений.
        /// </summary>
        public RepositoryOrigin Origin { get; set; }

        /// <summary>
        /// The update repository's address (the named client "author-alarm-nexus"); it ends with /.
        /// </summary>
        public Uri? BaseAddress { get; set; }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="UpdateSettings"/>.
        /// </summary>
        public UpdateSettings()
        {
        }
    }
}
