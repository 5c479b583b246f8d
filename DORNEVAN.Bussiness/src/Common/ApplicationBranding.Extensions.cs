using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Common
{
    /// <summary>
    /// Предоставляет методы расширения для типа перечисления <see cref="ApplicationBranding"/>, представляющего тип кода брендинга программного обеспечения.
    /// </summary>
    public static class ApplicationBrandingExtensions
    {
        /// <summary>
        /// Возвращает количество доступных значений типа <see cref="ApplicationBranding"/>.
        /// </summary>
        /// <returns>Количество доступных значений типа <see cref="ApplicationBranding"/></returns>
        public static int Count() =>
            4;

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="ApplicationBranding"/>.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="ApplicationBranding"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="ApplicationBranding"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (<paramref name="flag"/>) установлен в текущем экземпляре <see cref="ApplicationBranding"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this ApplicationBranding e, ApplicationBranding flag)
        {
            // Returns true only when every bit of flag is present in e. A zero flag always counts
            // as set, and a combined flag needs all of its bits.
            return (e & flag) == flag;
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="ApplicationBranding"/>, используя неуправляемый контекст памяти.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="ApplicationBranding"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="ApplicationBranding"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (<paramref name="flag"/>) установлен в текущем экземпляре (<paramref name="e"/>) <see cref="ApplicationBranding"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this ApplicationBranding e, ApplicationBranding flag)
        {
            // Uses the addresses of the stack copies of both arguments, so no pinning is needed
            // and the caller's values are not modified.
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="ApplicationBranding"/>, используя неуправляемый контекст памяти.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="ApplicationBranding"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="ApplicationBranding"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (за указателем <paramref name="flag"/>) установлен в текущем экземпляре (за указателем <paramref name="e"/>) <see cref="ApplicationBranding"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(ApplicationBranding* e, ApplicationBranding* flag)
        {
            // Reads both values as 4-byte ints. This is valid only while ApplicationBranding keeps
            // an int-sized underlying type.
            return (*(int*)e & *(int*)flag) == *(int*)flag;
        }

        /// <summary>
        /// Предоставляет поименованный массив для типа значений типа перечисления <see cref="ApplicationBranding"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        /// <returns>Массив всех доступных имён для значений типа перечисления <see cref="ApplicationBranding"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast()
        {
            // Hands out the static array itself, so writes by a caller affect every later caller.
            // Its length must equal the literal in Count().
            return EnumerationNames;
        }

        /// <summary>
        /// Предоставляет массив для типа значений типа перечисления <see cref="ApplicationBranding"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        /// <returns>Массив доступных значений типа перечисления <see cref="ApplicationBranding"/>.</returns>
        public static ApplicationBranding[] GetValuesFast()
        {
            // The array is shared in the same way. Its order follows EnumerationNames, so matching
            // indexes name the same member.
            return EnumerationValues;
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="ApplicationBranding"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="ApplicationBranding"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(ApplicationBranding value)
        {
            // Accepts the four named members only; combinations or other values return false.
            // Manufactory counts as defined here, although none of the IsGenericVersion,
            // IsExportVersion or IsAwVersion checks matches it. A new member needs this switch,
            // both arrays, Count() and GetNameFast updated together.
            return value switch
            {
                ApplicationBranding.Export => true,
                ApplicationBranding.Generic => true,
                ApplicationBranding.AutoWatch => true,
                ApplicationBranding.Manufactory => true,
                _ => false,
            };
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="ApplicationBranding"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="ApplicationBranding"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(int value)
        {
            // The cast performs no check, so every int reaches the switch and unnamed values yield
            // false.
            return IsDefinedFast((ApplicationBranding)value);
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="ApplicationBranding"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="ApplicationBranding"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(string value)
        {
            // Matches member names exactly and case-sensitively. Null, different casing and
            // numeric strings return false.
            return value switch
            {
                nameof(ApplicationBranding.Export) => true,
                nameof(ApplicationBranding.Generic) => true,
                nameof(ApplicationBranding.AutoWatch) => true,
                nameof(ApplicationBranding.Manufactory) => true,
                null => false,
                _ => false,
            };
        }

        /// <summary>
        /// Возвращает имя элемента перечисления <see cref="ApplicationBranding"/>.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="ApplicationBranding"/>.</param>
        /// <returns>Имя элемента в перечислении <see cref="ApplicationBranding"/>.</returns>
        public static string GetNameFast(this ApplicationBranding e)
        {
            // Unnamed or combined values produce string.Empty instead of an exception or numeric
            // text.
            var result = e switch
            {
                ApplicationBranding.Export => nameof(ApplicationBranding.Export),
                ApplicationBranding.Generic => nameof(ApplicationBranding.Generic),
                ApplicationBranding.AutoWatch => nameof(ApplicationBranding.AutoWatch),
                ApplicationBranding.Manufactory => nameof(ApplicationBranding.Manufactory),
                _ => string.Empty,
            };

            return result;
        }

        /// <summary>
        /// Предоставляет метод расширения для преобразования целочисленного значения в значение типа перечисления <see cref="ApplicationBranding"/>.
        /// </summary>
        /// <param name="self">Целочисленное значение, которое требуется преобразовать в значение типа перечисления.</param>
        /// <returns>Целочисленное значение <paramref name="self"/>, преобразованное в значение типа перечисления <see cref="ApplicationBranding"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static ApplicationBranding ToEnum(this int self)
        {
            // Reinterprets the bits unchecked, so the result may be an unnamed value; validate it
            // with IsDefinedFast where that matters. Requires an int-sized underlying type.
            return Unsafe.As<int, ApplicationBranding>(ref self);
        }

        /// <summary>
        /// Предоставляет метод расширения для преобразования значения типа перечисления <see cref="ApplicationBranding"/> в целочисленное значение.
        /// </summary>
        /// <param name="self">Значение типа перечисления, которое требуется преобразовать в целочисленное значение.</param>
        /// <returns>Значение типа перечисления <paramref name="self"/>, преобразованное в целочисленное значение.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static int ToUnderlying(this ApplicationBranding self)
        {
            // Reverse reinterpretation. It equals a cast while the underlying type stays int.
            return Unsafe.As<ApplicationBranding, int>(ref self);
        }

        /// <summary>
        /// Предоставляет поименованный массив для типа перечисления <see cref="ApplicationBranding"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        static readonly string[] EnumerationNames =
        [
            nameof(ApplicationBranding.Export),                         // Экспортная программа.
            nameof(ApplicationBranding.Generic),                        // Массовая программа.
            nameof(ApplicationBranding.AutoWatch),                      // Автонаблюдательная программа.
            nameof(ApplicationBranding.Manufactory),                    // Программа производителя.
        ];

        /// <summary>
        /// Предоставляет массив значений для типа перечисления <see cref="ApplicationBranding"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        static readonly ApplicationBranding[] EnumerationValues =
        [
            ApplicationBranding.Export,                                 // Экспортная программа.
            ApplicationBranding.Generic,                                // Массовая программа.
            ApplicationBranding.AutoWatch,                              // Автонаблюдательная программа.
            ApplicationBranding.Manufactory,                            // Программа производителя.
        ];
    }
}
