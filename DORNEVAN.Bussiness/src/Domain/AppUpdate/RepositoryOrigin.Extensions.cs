using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.AppUpdate
{
    /// <summary>
    /// Предоставляет методы расширения для типа перечисления <see cref="RepositoryOrigin"/>, представляющего тип репозитория для поиска обновлений.
    /// </summary>
    public static class RepositoryOriginExtensions
    {
        /// <summary>
        /// Возвращает количество доступных значений типа <see cref="RepositoryOrigin"/>.
        /// </summary>
        /// <returns>Количество доступных значений типа <see cref="RepositoryOrigin"/></returns>
        public static int Count() =>
            2;

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="RepositoryOrigin"/>.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RepositoryOrigin"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="RepositoryOrigin"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (<paramref name="flag"/>) установлен в текущем экземпляре <see cref="RepositoryOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this RepositoryOrigin e, RepositoryOrigin flag)
        {
            // Returns true only when every bit of flag is set in e. A zero flag always gives true.
            return (e & flag) == flag;
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="RepositoryOrigin"/>, используя неуправляемый контекст памяти.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RepositoryOrigin"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="RepositoryOrigin"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (<paramref name="flag"/>) установлен в текущем экземпляре (<paramref name="e"/>) <see cref="RepositoryOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this RepositoryOrigin e, RepositoryOrigin flag)
        {
            // Takes addresses of the stack copies of both arguments, so nothing needs pinning and
            // the caller's values stay unchanged.
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="RepositoryOrigin"/>, используя неуправляемый контекст памяти.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RepositoryOrigin"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="RepositoryOrigin"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (за указателем <paramref name="flag"/>) установлен в текущем экземпляре (за указателем <paramref name="e"/>) <see cref="RepositoryOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(RepositoryOrigin* e, RepositoryOrigin* flag)
        {
            // Reads both values as 4-byte ints. This is valid only while RepositoryOrigin keeps an
            // int-sized underlying type.
            return (*(int*)e & *(int*)flag) == *(int*)flag;
        }

        /// <summary>
        /// Предоставляет поименованный массив для типа значений типа перечисления <see cref="RepositoryOrigin"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        /// <returns>Массив всех доступных имён для значений типа перечисления <see cref="RepositoryOrigin"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast()
        {
            // Hands out the shared static array, not a copy, so writes by one caller are seen by
            // all later callers. Its length must equal the literal in Count().
            return EnumerationNames;
        }

        /// <summary>
        /// Предоставляет массив для типа значений типа перечисления <see cref="RepositoryOrigin"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        /// <returns>Массив доступных значений типа перечисления <see cref="RepositoryOrigin"/>.</returns>
        public static RepositoryOrigin[] GetValuesFast()
        {
            // The array is shared in the same way. Its order follows EnumerationNames, so equal
            // indexes refer to the same member.
            return EnumerationValues;
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="RepositoryOrigin"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="RepositoryOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(RepositoryOrigin value)
        {
            // Accepts only Stable and Preview, the two values
            // AppRepositoryService.OriginStringified maps. An Origin read from UpdateSettings that
            // fails here makes OriginStringified throw. A new member needs this switch, both
            // arrays, Count(), GetNameFast and OriginStringified updated.
            return value switch
            {
                RepositoryOrigin.Stable => true,
                RepositoryOrigin.Preview => true,
                _ => false,
            };
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="RepositoryOrigin"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="RepositoryOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(int value)
        {
            // The cast does not validate, so every int reaches the switch and unnamed values
            // return false.
            return IsDefinedFast((RepositoryOrigin)value);
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="RepositoryOrigin"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="RepositoryOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(string value)
        {
            // Matches member names exactly and case-sensitively. Null, other casing and numeric
            // strings give false.
            return value switch
            {
                nameof(RepositoryOrigin.Stable) => true,
                nameof(RepositoryOrigin.Preview) => true,
                null => false,
                _ => false,
            };
        }

        /// <summary>
        /// Возвращает имя элемента перечисления <see cref="RepositoryOrigin"/>.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RepositoryOrigin"/>.</param>
        /// <returns>Имя элемента в перечислении <see cref="RepositoryOrigin"/>.</returns>
        public static string GetNameFast(this RepositoryOrigin e)
        {
            // Unnamed or combined values yield string.Empty rather than an exception.
            var result = e switch
            {
                RepositoryOrigin.Stable => nameof(RepositoryOrigin.Stable),
                RepositoryOrigin.Preview => nameof(RepositoryOrigin.Preview),
                _ => string.Empty,
            };

            return result;
        }

        /// <summary>
        /// Предоставляет метод расширения для преобразования целочисленного значения в значение типа перечисления <see cref="RepositoryOrigin"/>.
        /// </summary>
        /// <param name="self">Целочисленное значение, которое требуется преобразовать в значение типа перечисления.</param>
        /// <returns>Целочисленное значение <paramref name="self"/>, преобразованное в значение типа перечисления <see cref="RepositoryOrigin"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static RepositoryOrigin ToEnum(this int self)
        {
            // Reinterprets the bits unchecked, so the result may be unnamed. Passing such a value
            // on makes OriginStringified throw InvalidOperationException. Requires an int-sized
            // underlying type.
            return Unsafe.As<int, RepositoryOrigin>(ref self);
        }

        /// <summary>
        /// Предоставляет метод расширения для преобразования значения типа перечисления <see cref="RepositoryOrigin"/> в целочисленное значение.
        /// </summary>
        /// <param name="self">Значение типа перечисления, которое требуется преобразовать в целочисленное значение.</param>
        /// <returns>Значение типа перечисления <paramref name="self"/>, преобразованное в целочисленное значение.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static int ToUnderlying(this RepositoryOrigin self)
        {
            // Reverse reinterpretation. It equals a cast while the underlying type stays int.
            return Unsafe.As<RepositoryOrigin, int>(ref self);
        }

        /// <summary>
        /// Предоставляет поименованный массив для типа перечисления <see cref="RepositoryOrigin"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        static readonly string[] EnumerationNames =
        [
            nameof(RepositoryOrigin.Stable),                            /* Стабильный репозиторий. */
            nameof(RepositoryOrigin.Preview),                           /* Экспериментальный (Предварительный просмотр возможностей) репозиторий. */
        ];

        /// <summary>
        /// Предоставляет массив значений для типа перечисления <see cref="RepositoryOrigin"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        static readonly RepositoryOrigin[] EnumerationValues =
        [
            RepositoryOrigin.Stable,                                    /* Стабильный репозиторий. */
            RepositoryOrigin.Preview,                                   /* Экспериментальный (Предварительный просмотр возможностей) репозиторий. */
        ];
    }
}
