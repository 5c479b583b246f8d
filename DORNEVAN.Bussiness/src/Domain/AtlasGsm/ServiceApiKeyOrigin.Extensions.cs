using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.AtlasGsm
{
    /// <summary>
    /// Предоставляет методы расширения для типа перечисления <see cref="ServiceApiKeyOrigin"/>, представляющего группу программного обеспечения, требующую доступа к серверу GSM-Atlas.
    /// </summary>
    public static class ServiceApiKeyOriginExtensions
    {
        /// <summary>
        /// Возвращает количество доступных значений типа <see cref="ServiceApiKeyOrigin"/>.
        /// </summary>
        /// <returns>Количество доступных значений типа <see cref="ServiceApiKeyOrigin"/></returns>
        public static int Count() =>
            3;

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="ServiceApiKeyOrigin"/>.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="ServiceApiKeyOrigin"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="ServiceApiKeyOrigin"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (<paramref name="flag"/>) установлен в текущем экземпляре <see cref="ServiceApiKeyOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this ServiceApiKeyOrigin e, ServiceApiKeyOrigin flag)
        {
            // Returns true only when all bits of flag are present in e. A zero flag is always
            // reported as set, and a multi-bit flag needs every bit, not just one.
            return (e & flag) == flag;
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="ServiceApiKeyOrigin"/>, используя неуправляемый контекст памяти.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="ServiceApiKeyOrigin"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="ServiceApiKeyOrigin"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (<paramref name="flag"/>) установлен в текущем экземпляре (<paramref name="e"/>) <see cref="ServiceApiKeyOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this ServiceApiKeyOrigin e, ServiceApiKeyOrigin flag)
        {
            // Passes pointers to the parameter copies on the stack, so nothing needs pinning and
            // the caller's values stay unchanged.
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="ServiceApiKeyOrigin"/>, используя неуправляемый контекст памяти.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="ServiceApiKeyOrigin"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="ServiceApiKeyOrigin"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (за указателем <paramref name="flag"/>) установлен в текущем экземпляре (за указателем <paramref name="e"/>) <see cref="ServiceApiKeyOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(ServiceApiKeyOrigin* e, ServiceApiKeyOrigin* flag)
        {
            // Both values are read as 32-bit ints. This is valid only while ServiceApiKeyOrigin
            // keeps an int-sized underlying type.
            return (*(int*)e & *(int*)flag) == *(int*)flag;
        }

        /// <summary>
        /// Предоставляет поименованный массив для типа значений типа перечисления <see cref="ServiceApiKeyOrigin"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        /// <returns>Массив всех доступных имён для значений типа перечисления <see cref="ServiceApiKeyOrigin"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast()
        {
            // The static array is handed out directly, so a caller writing into it alters what
            // every later caller sees. Its length must match the literal returned by Count().
            return EnumerationNames;
        }

        /// <summary>
        /// Предоставляет массив для типа значений типа перечисления <see cref="ServiceApiKeyOrigin"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        /// <returns>Массив доступных значений типа перечисления <see cref="ServiceApiKeyOrigin"/>.</returns>
        public static ServiceApiKeyOrigin[] GetValuesFast()
        {
            // Follows the same sharing rule as GetNamesFast. Entries keep the order of
            // EnumerationNames, so equal indexes refer to the same member.
            return EnumerationValues;
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="ServiceApiKeyOrigin"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="ServiceApiKeyOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(ServiceApiKeyOrigin value)
        {
            // Accepts only Export, Generic and Autowatch; combined or other values return false.
            // These are exactly the values for which RemoteServiceApiKey selects a key, so a value
            // that passes here does not throw there. A new member must be added here, in both
            // arrays, in Count(), in GetNameFast and in RemoteServiceApiKey.
            return value switch
            {
                ServiceApiKeyOrigin.Export => true,
                ServiceApiKeyOrigin.Generic => true,
                ServiceApiKeyOrigin.Autowatch => true,
                _ => false,
            };
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="ServiceApiKeyOrigin"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="ServiceApiKeyOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(int value)
        {
            // The cast does no range check. Integers without a named member reach the default arm
            // and return false.
            return IsDefinedFast((ServiceApiKeyOrigin)value);
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="ServiceApiKeyOrigin"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="ServiceApiKeyOrigin"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(string value)
        {
            // Compares against member names exactly and case-sensitively. Null, other casing and
            // numeric text all give false.
            return value switch
            {
                nameof(ServiceApiKeyOrigin.Export) => true,
                nameof(ServiceApiKeyOrigin.Generic) => true,
                nameof(ServiceApiKeyOrigin.Autowatch) => true,
                null => false,
                _ => false,
            };
        }

        /// <summary>
        /// Возвращает имя элемента перечисления <see cref="ServiceApiKeyOrigin"/>.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="ServiceApiKeyOrigin"/>.</param>
        /// <returns>Имя элемента в перечислении <see cref="ServiceApiKeyOrigin"/>.</returns>
        public static string GetNameFast(this ServiceApiKeyOrigin e)
        {
            // Returns string.Empty for unnamed or combined values rather than throwing.
            var result = e switch
            {
                ServiceApiKeyOrigin.Export => nameof(ServiceApiKeyOrigin.Export),
                ServiceApiKeyOrigin.Generic => nameof(ServiceApiKeyOrigin.Generic),
                ServiceApiKeyOrigin.Autowatch => nameof(ServiceApiKeyOrigin.Autowatch),
                _ => string.Empty,
            };

            return result;
        }

        /// <summary>
        /// Предоставляет метод расширения для преобразования целочисленного значения в значение типа перечисления <see cref="ServiceApiKeyOrigin"/>.
        /// </summary>
        /// <param name="self">Целочисленное значение, которое требуется преобразовать в значение типа перечисления.</param>
        /// <returns>Целочисленное значение <paramref name="self"/>, преобразованное в значение типа перечисления <see cref="ServiceApiKeyOrigin"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static ServiceApiKeyOrigin ToEnum(this int self)
        {
            // Reinterprets the bits unchecked, so any int becomes a ServiceApiKeyOrigin. Passing
            // an unnamed result to RemoteServiceApiKey throws NotImplementedException. Requires an
            // int-sized underlying type.
            return Unsafe.As<int, ServiceApiKeyOrigin>(ref self);
        }

        /// <summary>
        /// Предоставляет метод расширения для преобразования значения типа перечисления <see cref="ServiceApiKeyOrigin"/> в целочисленное значение.
        /// </summary>
        /// <param name="self">Значение типа перечисления, которое требуется преобразовать в целочисленное значение.</param>
        /// <returns>Значение типа перечисления <paramref name="self"/>, преобразованное в целочисленное значение.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static int ToUnderlying(this ServiceApiKeyOrigin self)
        {
            // Reverse reinterpretation. It is equivalent to a cast while the underlying type stays
            // int.
            return Unsafe.As<ServiceApiKeyOrigin, int>(ref self);
        }

        /// <summary>
        /// Предоставляет поименованный массив для типа перечисления <see cref="ServiceApiKeyOrigin"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        static readonly string[] EnumerationNames =
        [
            nameof(ServiceApiKeyOrigin.Export),                         // Экспортная программа.
            nameof(ServiceApiKeyOrigin.Generic),                        // Массовая программа.
            nameof(ServiceApiKeyOrigin.Autowatch),                      // Автонаблюдательная программа.
        ];

        /// <summary>
        /// Предоставляет массив значений для типа перечисления <see cref="ServiceApiKeyOrigin"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        static readonly ServiceApiKeyOrigin[] EnumerationValues =
        [
            ServiceApiKeyOrigin.Export,                                 // Экспортная программа.
            ServiceApiKeyOrigin.Generic,                                // Массовая программа.
            ServiceApiKeyOrigin.Autowatch,                              // Автонаблюдательная программа.
        ];
    }
}
