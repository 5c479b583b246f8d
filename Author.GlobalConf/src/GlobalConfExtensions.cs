using System.Runtime.CompilerServices;

namespace Author.GlobalConf;

/// <summary>
/// Helper-методы для глобальной конфигурации.
/// </summary>
public static class GlobalConfExtensions
{
    /// <summary>
    /// Перевод кода серверного устройства в код клиенотского устройства.
    /// </summary>
    public static CLIENT_CODE_TYPE ToClientCode(this SERVER_CODE_TYPE self) => (CLIENT_CODE_TYPE)self;
    /// <summary>
    /// Перевод кода клиенотского устройства в код серверного устройства.
    /// </summary>
    public static SERVER_CODE_TYPE ToServerCode(this CLIENT_CODE_TYPE self) => (SERVER_CODE_TYPE)self;

    /// <summary>
    /// Является ли тип данных параметра числовым.
    /// </summary>
    public static bool IsNumericType(this PARAM_DATA_TYPE self)
    {
        // Only the 1-, 2-, 4- and 8-byte integers count as numeric; every other value, including
        // one no member defines, gives false.
        return self switch
        {
            PARAM_DATA_TYPE.PARAM_DATA_1_BYTE => true,
            PARAM_DATA_TYPE.PARAM_DATA_2_BYTE => true,
            PARAM_DATA_TYPE.PARAM_DATA_4_BYTE => true,
            PARAM_DATA_TYPE.PARAM_DATA_8_BYTE => true,
            _ => false
        };
    }
}
