using System.Runtime.CompilerServices;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    /// <summary>
    /// Предоставляет методы расширения для типа перечисления <see cref="RebootStatus"/>, представляющего статус перезагрузки устройства.
    /// </summary>
    public static class RebootStatusExtensions
    {
        /// <summary>
        /// Возвращает количество доступных значений типа <see cref="RebootStatus"/>.
        /// </summary>
        /// <returns>Количество доступных значений типа <see cref="RebootStatus"/></returns>
        public static int Count() =>
            4;

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="RebootStatus"/>.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RebootStatus"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="RebootStatus"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (<paramref name="flag"/>) установлен в текущем экземпляре <see cref="RebootStatus"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this RebootStatus e, RebootStatus flag)
        {
            // Returns true only when every bit of flag is set in e. A zero flag always returns
            // true, and a combined flag needs all of its bits present, not just one of them.
            return (e & flag) == flag;
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="RebootStatus"/>, используя неуправляемый контекст памяти.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RebootStatus"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="RebootStatus"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (<paramref name="flag"/>) установлен в текущем экземпляре (<paramref name="e"/>) <see cref="RebootStatus"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this RebootStatus e, RebootStatus flag)
        {
            // Takes the addresses of the by-value parameter copies. They live on the stack, so no
            // pinning is needed and the caller's variables are never touched.
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлен ли указанный флаг в текущем экземпляре <see cref="RebootStatus"/>, используя неуправляемый контекст памяти.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RebootStatus"/>.</param>
        /// <param name="flag">Экземпляр типа перечисления <see cref="RebootStatus"/> для проверки.</param>
        /// <returns><see langword="true"/>, если указанный флаг (за указателем <paramref name="flag"/>) установлен в текущем экземпляре (за указателем <paramref name="e"/>) <see cref="RebootStatus"/>; в противном случае - <see langword="false"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(RebootStatus* e, RebootStatus* flag)
        {
            // Reads each value as a 4-byte int. This holds only while RebootStatus has an
            // int-sized underlying type; with a narrower type these reads would cover bytes
            // outside the value.
            return (*(int*)e & *(int*)flag) == *(int*)flag;
        }

        /// <summary>
        /// Предоставляет поименованный массив для типа значений типа перечисления <see cref="RebootStatus"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        /// <returns>Массив всех доступных имён для значений типа перечисления <see cref="RebootStatus"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast()
        {
            // Returns the shared static array itself, not a copy, so writing into it changes the
            // result for every later caller. Its length must stay equal to the literal in Count().
            return EnumerationNames;
        }

        /// <summary>
        /// Предоставляет массив для типа значений типа перечисления <see cref="RebootStatus"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        /// <returns>Массив доступных значений типа перечисления <see cref="RebootStatus"/>.</returns>
        public static RebootStatus[] GetValuesFast()
        {
            // The array is shared in the same way as in GetNamesFast. Entries keep the order of
            // EnumerationNames, so index i in one array matches index i in the other.
            return EnumerationValues;
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="RebootStatus"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="RebootStatus"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(RebootStatus value)
        {
            // Only the four named members pass. A combination of them, which HasFlagFast accepts
            // as input, returns false here. Adding a member means updating this switch, both
            // arrays, Count() and GetNameFast together.
            return value switch
            {
                RebootStatus.NormalReboot => true,
                RebootStatus.RebootSaveSession => true,
                RebootStatus.RequestBootloaderMode => true,
                RebootStatus.RequestApplicationMode => true,
                _ => false,
            };
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="RebootStatus"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="RebootStatus"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(int value)
        {
            // The cast does not validate, so any int reaches the switch. Values with no named
            // member fall through to false.
            return IsDefinedFast((RebootStatus)value);
        }

        /// <summary>
        /// Возвращает значение, указывающее, представляет ли указанное значение постоянную, например, имя или целочисленное значение, определенных в текущем типе перечисления <see cref="RebootStatus"/>.
        /// </summary>
        /// <param name="value">Представляет значение для проверки.</param>
        /// <returns><see langword="true"/>, если указанное значение <paramref name="value"/> представляет определённое значение поля в перечислении <see cref="RebootStatus"/>; в противном случае - <see langword="false"/>.</returns>
        public static bool IsDefinedFast(string value)
        {
            // Requires an exact, case-sensitive match on a member name. Null, different casing or
            // a numeric string all return false.
            return value switch
            {
                nameof(RebootStatus.NormalReboot) => true,
                nameof(RebootStatus.RebootSaveSession) => true,
                nameof(RebootStatus.RequestBootloaderMode) => true,
                nameof(RebootStatus.RequestApplicationMode) => true,
                null => false,
                _ => false,
            };
        }

        /// <summary>
        /// Возвращает имя элемента перечисления <see cref="RebootStatus"/>.
        /// </summary>
        /// <param name="e">Экземпляр <see cref="RebootStatus"/>.</param>
        /// <returns>Имя элемента в перечислении <see cref="RebootStatus"/>.</returns>
        public static string GetNameFast(this RebootStatus e)
        {
            // Unknown or combined values give string.Empty instead of throwing or producing
            // numeric text. An empty result therefore means the value is not a single named
            // member.
            var result = e switch
            {
                RebootStatus.NormalReboot => nameof(RebootStatus.NormalReboot),
                RebootStatus.RebootSaveSession => nameof(RebootStatus.RebootSaveSession),
                RebootStatus.RequestBootloaderMode => nameof(RebootStatus.RequestBootloaderMode),
                RebootStatus.RequestApplicationMode => nameof(RebootStatus.RequestApplicationMode),
                _ => string.Empty,
            };

            return result;
        }

        /// <summary>
        /// Предоставляет метод расширения для преобразования целочисленного значения в значение типа перечисления <see cref="RebootStatus"/>.
        /// </summary>
        /// <param name="self">Целочисленное значение, которое требуется преобразовать в значение типа перечисления.</param>
        /// <returns>Целочисленное значение <paramref name="self"/>, преобразованное в значение типа перечисления <see cref="RebootStatus"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static RebootStatus ToEnum(this int self)
        {
            // Reinterprets the bits without any check, so the result may have no named member.
            // Callers that need a valid status should pass it through IsDefinedFast. Requires an
            // int-sized underlying type.
            return Unsafe.As<int, RebootStatus>(ref self);
        }

        /// <summary>
        /// Предоставляет метод расширения для преобразования значения типа перечисления <see cref="RebootStatus"/> в целочисленное значение.
        /// </summary>
        /// <param name="self">Значение типа перечисления, которое требуется преобразовать в целочисленное значение.</param>
        /// <returns>Значение типа перечисления <paramref name="self"/>, преобразованное в целочисленное значение.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static int ToUnderlying(this RebootStatus self)
        {
            // Reverse bit reinterpretation. It matches a plain cast while the underlying type
            // stays int.
            return Unsafe.As<RebootStatus, int>(ref self);
        }

        /// <summary>
        /// Предоставляет поименованный массив для типа перечисления <see cref="RebootStatus"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        static readonly string[] EnumerationNames =
        [
            nameof(RebootStatus.NormalReboot),                         // Обычная перезагрузка.
            nameof(RebootStatus.RebootSaveSession),                    // Перезагрузка с сохранением сессии.
            nameof(RebootStatus.RequestBootloaderMode),                // Запрос на переход в режим загрузчика.
            nameof(RebootStatus.RequestApplicationMode),               // Запрос на возврат в режим приложения.
        ];

        /// <summary>
        /// Предоставляет массив значений для типа перечисления <see cref="RebootStatus"/> и при доступе к элементам, обеспечивает максимальную производительность.
        /// </summary>
        static readonly RebootStatus[] EnumerationValues =
        [
            RebootStatus.NormalReboot,                                  // Обычная перезагрузка.
            RebootStatus.RebootSaveSession,                             // Перезагрузка с сохранением сессии.
            RebootStatus.RequestBootloaderMode,                         // Запрос на переход в режим загрузчика.
            RebootStatus.RequestApplicationMode,                        // Запрос на возврат в режим приложения.
        ];
    }
}
