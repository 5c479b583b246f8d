using IglaLib;

namespace DORNEVAN.Bussiness.Common
{
    /// <summary>
    /// Предоставляет расширения для экземпляра <see cref="IEnvironmentService"/>.
    /// </summary>
    public static class EnvironmentServiceExtensions
    {
        /// <summary>
        /// Возвращает номер версии программного обеспечения в виде экземпляра <see cref="FirmwareNumericVersion"/>.
        /// </summary>
        /// <param name="self">Экземпляр сервиса среды приложения.</param>
        /// <returns>Экземпляр <see cref="FirmwareNumericVersion"/>, представляющий номер версии программного обеспечения.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="self"/> не указан.</exception>
        public static FirmwareNumericVersion AsFirmwareNumericVersion(this IEnvironmentService self)
        {
            ArgumentNullException.ThrowIfNull(self);
            var version = self.Version;
            // Each version part is narrowed to short, so Major, Minor and Patch must fit in the
            // short range to keep their value.
            return new FirmwareNumericVersion((short)version.Major, (short)version.Minor, (short)version.Patch);
        }

        /// <summary>
        /// Возвращает значение, указывающее, является ли сборка "generic" или нет.
        /// </summary>
        /// <param name="self">Экземпляр сервиса среды приложения.</param>
        /// <returns><see langword="true"/>, если сборка является "generic", в противном случае - <see langword="false"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="self"/> не указан.</exception>
        public static bool IsGenericVersion(this IEnvironmentService self)
        {
            ArgumentNullException.ThrowIfNull(self);
            // Uses exact equality, not a flag test. A Manufactory build returns false from this
            // method and from the Export and AutoWatch checks.
            return self.Branding == ApplicationBranding.Generic;
        }

        /// <summary>
        /// Возвращает значение, указывающее, является ли сборка "export" или нет.
        /// </summary>
        /// <param name="self">Экземпляр сервиса среды приложения.</param>
        /// <returns><see langword="true"/>, если сборка является "export", в противном случае - <see langword="false"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="self"/> не указан.</exception>
        public static bool IsExportVersion(this IEnvironmentService self)
        {
            ArgumentNullException.ThrowIfNull(self);
            // Uses exact equality, like IsGenericVersion, so only the Export value matches.
            return self.Branding == ApplicationBranding.Export;
        }

        /// <summary>
        /// Возвращает значение, указывающее, является ли сборка "autowatch" или нет.
        /// </summary>
        /// <param name="self">Экземпляр сервиса среды приложения.</param>
        /// <returns><see langword="true"/>, если сборка является "autowatch", в противном случае - <see langword="false"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="self"/> не указан.</exception>
        public static bool IsAwVersion(this IEnvironmentService self)
        {
            ArgumentNullException.ThrowIfNull(self);
            // Uses exact equality; only the AutoWatch value matches.
            return self.Branding == ApplicationBranding.AutoWatch;
        }
    }
}
