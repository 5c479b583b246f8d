using Microsoft.Extensions.Options;

namespace DORNEVAN.Bussiness.Domain.AppUpdate
{
    /// <summary>
    /// Предоставляет сервис репозитория, имени, ветки и прочего, необходимые для обновления приложения.
    /// </summary>
    internal sealed class AppRepositoryService
    {
        /// <summary>
        /// Возвращает ветвь репозитория с кодом брендинга.
        /// </summary>
        public RepositoryBranding Branding { get; }

        /// <summary>
        /// Возвращает разновидность ветки репозитория.
        /// </summary>
        public RepositoryOrigin Origin { get; }

        /// <summary>
        /// Инициализирует новый экземпляр класса сервиса <see cref="AppRepositoryService"/>.
        /// </summary>
        /// <param name="branding">Экземпляр класса <see cref="RepositoryBranding"/>, задающий ветвь репозитория с кодом брендинга.</param>
        /// <param name="updateSettings">Конфигурация обновления.</param>
        /// <exception cref="ArgumentNullException">Вызывается, если <paramref name="updateSettings"/> не указан.</exception>
        public AppRepositoryService(RepositoryBranding branding, IOptions<UpdateSettings> updateSettings)
        {
            // Checked before Value is read, so a missing options object fails here with
            // ArgumentNullException rather than with a NullReferenceException.
            ArgumentNullException.ThrowIfNull(updateSettings);
            Branding = branding;
            // Origin is copied once at construction and not re-read afterwards.
            Origin = updateSettings.Value.Origin;
        }

        /// <summary>
        /// Возвращает ветвь репозитория с кодом брендинга в формате строки.
        /// </summary>
        /// <returns>Строковое представления ветви репозитория с кодом брендинга.</returns>
        /// <exception cref="InvalidOperationException">Вызывается, если указанный тип ветви репозитория с кодом брендинга не поддерживается.</exception>
        public string BrandingStringified() =>
            Branding switch
            {
                RepositoryBranding.Generic => "soldato",
                RepositoryBranding.Export => "soldato-export",
                RepositoryBranding.AutoWatch => "ghostprogrammer",
                _ => throw new InvalidOperationException()
            };

        /// <summary>
        /// Возвращает разновидность ветки репозитория в формате строки.
        /// </summary>
        /// <returns>Строковое представления разновидности ветви репозитория.</returns>
        /// <exception cref="InvalidOperationException">Вызывается, если указанный тип разновидности ветви репозитория не поддерживается.</exception>
        public string OriginStringified() =>
            Origin switch
            {
                RepositoryOrigin.Stable => "releases",
                RepositoryOrigin.Preview => "snapshots",
                _ => throw new InvalidOperationException()
            };

        /// <summary>
        /// Возвращает репозиторий приложения в формате строки.
        /// </summary>
        /// <returns>Строковое представление репозитория приложения.</returns>
        public string RepositoryStringified()
        {
            // Both helpers throw InvalidOperationException for a value outside their switch, so an
            // unsupported branding or origin fails before any name is built.
            var branding = BrandingStringified();
            var origin = OriginStringified();
            // Joins the two parts with a hyphen. Examples: Generic with Stable gives
            // "soldato-releases", and Export with Preview gives "soldato-export-snapshots".
            var result = $"{branding}-{origin}";

            return result;
        }
    }
}
