using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.AppUpdate
{
    /// <summary>
    /// Предоставляет методы расширения для типа перечисления <see cref="RepositoryBranding"/>, представляющего тип кода брендинга репозитория, в котором находится версия программного обеспечения.
    /// </summary>
    public static class RepositoryBrandingExtensions
    {
        /// <summary>
        /// Возвращает количество доступных значений типа <see cref="RepositoryBranding"/>.
        /// </summary>
        /// <returns>Количество доступных значений типа <see cref="RepositoryBranding"/></returns>
        public static int Count() =>
            3;

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="RepositoryBranding"/>.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RepositoryBranding"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="RepositoryBranding"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (<paramref name="flag"/>) установлен в текущем экземпляре <see cref="RepositoryBranding"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this RepositoryBranding e, RepositoryBranding flag)
        {
            // Returns true only when all bits of flag are set in e. A zero flag always returns
            // true, and a combined flag needs every one of its bits.
            return (e & flag) == flag;
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="RepositoryBranding"/>, используя неуправляемый контекст памяти.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RepositoryBranding"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="RepositoryBranding"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (<paramref name="flag"/>) установлен в текущем экземпляре (<paramref name="e"/>) <see cref="RepositoryBranding"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this RepositoryBranding e, RepositoryBranding flag)
        {
            // Points at the by-value copies on the stack, so no pinning is needed and the caller's
            // variables are never written.
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="RepositoryBranding"/>, используя неуправляемый контекст памяти.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RepositoryBranding"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="RepositoryBranding"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (за указателем <paramref name="flag"/>) установлен в текущем экземпляре (за указателем <paramref name="e"/>) <see cref="RepositoryBranding"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(RepositoryBranding* e, RepositoryBranding* flag)
        {
            // Reads both values as 32-bit ints. This holds only while RepositoryBranding keeps an
            // int-sized underlying type.
            return (*(int*)e & *(int*)flag) == *(int*)flag;
        }

        /// <summary>
        /// Предоставляет поименованный массив для типа значений типа перечисления <see cref="RepositoryBranding"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        /// <returns>Массив всех доступных имён для значений типа перечисления <see cref="RepositoryBranding"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast()
        {
            // Returns the static array itself, so a caller that writes into it changes the result
            // for everyone. Its length must stay equal to the literal in Count().
            return EnumerationNames;
        }

        /// <summary>
        /// Предоставляет массив для типа значений типа перечисления <see cref="RepositoryBranding"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        /// <returns>Массив доступных значений типа перечисления <see cref="RepositoryBranding"/>.</returns>
        public static RepositoryBranding[] GetValuesFast()
        {
            // The array is shared in the same way. Entries follow the order of EnumerationNames
            // index by index.
            return EnumerationValues;
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="RepositoryBranding"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="RepositoryBranding"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(RepositoryBranding value)
        {
            // Accepts only Export, Generic and AutoWatch; combined or other values return false.
            // These are the same three values AppRepositoryService.BrandingStringified maps, so a
            // value that passes here does not make it throw. A new member needs this switch, both
            // arrays, Count(), GetNameFast and BrandingStringified updated.
            return value switch
            {
                RepositoryBranding.Export => true,
                RepositoryBranding.Generic => true,
                RepositoryBranding.AutoWatch => true,
                _ => false,
            };
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="RepositoryBranding"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="RepositoryBranding"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(int value)
        {
            // The cast does not check range, so any int reaches the switch and unnamed values
            // return false.
            return IsDefinedFast((RepositoryBranding)value);
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="RepositoryBranding"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="RepositoryBranding"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(string value)
        {
            // Requires an exact, case-sensitive member name. Null, other casing and numeric text
            // return false.
            return value switch
            {
                nameof(RepositoryBranding.Export) => true,
                nameof(RepositoryBranding.Generic) => true,
                nameof(RepositoryBranding.AutoWatch) => true,
                null => false,
                _ => false,
            };
        }

        /// <summary>
        /// Возвращает имя элемента перечисления <see cref="RepositoryBranding"/>.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RepositoryBranding"/>.</param>
        /// <returns>Имя элемента в перечислении <see cref="RepositoryBranding"/>.</returns>
        public static string GetNameFast(this RepositoryBranding e)
        {
            // Returns string.Empty for unnamed or combined values instead of throwing.
            var result = e switch
            {
                RepositoryBranding.Export => nameof(RepositoryBranding.Export),
                RepositoryBranding.Generic => nameof(RepositoryBranding.Generic),
                RepositoryBranding.AutoWatch => nameof(RepositoryBranding.AutoWatch),
                _ => string.Empty,
            };

            return result;
        }

        /// <summary>
        /// Предоставляет метод расширения для преобразования целочисленного значения в значение типа перечисления <see cref="RepositoryBranding"/>.
        /// </summary>
        /// <param name="self">Целочисленное значение, которое требуется преобразовать в значение типа перечисления.</param>
        /// <returns>Целочисленное значение <paramref name="self"/>, преобразованное в значение типа перечисления <see cref="RepositoryBranding"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static RepositoryBranding ToEnum(this int self)
        {
            // Reinterprets the bits unchecked, so any int becomes a RepositoryBranding. An unnamed
            // result makes BrandingStringified throw InvalidOperationException. Requires an
            // int-sized underlying type.
            return Unsafe.As<int, RepositoryBranding>(ref self);
        }

        /// <summary>
        /// Предоставляет метод расширения для преобразования значения типа перечисления <see cref="RepositoryBranding"/> в целочисленное значение.
        /// </summary>
        /// <param name="self">Значение типа перечисления, которое требуется преобразовать в целочисленное значение.</param>
        /// <returns>Значение типа перечисления <paramref name="self"/>, преобразованное в целочисленное значение.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static int ToUnderlying(this RepositoryBranding self)
        {
            // Reverse reinterpretation. It matches a cast while the underlying type is int.
            return Unsafe.As<RepositoryBranding, int>(ref self);
        }

        /// <summary>
        /// Предоставляет поименованный массив для типа перечисления <see cref="RepositoryBranding"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        static readonly string[] EnumerationNames =
        [
            nameof(RepositoryBranding.Export),                          /* Ветвь обновлений Export-версии программного обеспечения.    */
            nameof(RepositoryBranding.Generic),                         /* Ветвь обновлений Generic-версии программного обеспечения.   */
            nameof(RepositoryBranding.AutoWatch),                       /* Ветвь обновлений AutoWatch-версии программного обеспечения. */
        ];

        /// <summary>
        /// Предоставляет массив значений для типа перечисления <see cref="RepositoryBranding"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        static readonly RepositoryBranding[] EnumerationValues =
        [
            RepositoryBranding.Export,                                  /* Ветвь обновлений Export-версии программного обеспечения.    */
            RepositoryBranding.Generic,                                 /* Ветвь обновлений Generic-версии программного обеспечения.   */
            RepositoryBranding.AutoWatch,                               /* Ветвь обновлений AutoWatch-версии программного обеспечения. */
        ];
    }
}
