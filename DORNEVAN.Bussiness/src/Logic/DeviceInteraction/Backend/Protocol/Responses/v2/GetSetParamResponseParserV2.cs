using System;
using System.Linq;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2
{
    /// <summary>
    /// Парсер ответа из модуля на запрос параметра: [CMD_GROUP_ID_CONFIG] [CMD_CONFIG_ID_GET_PARAM]
    /// </summary>
    public class GetSetParamResponseParserV2
    {
        /// <summary>
        /// Длина одного параметра с полностью открытым доступом.
        /// </summary>
        private const int FullyAccessibleParameterLength = 7;

        /// <summary>
        /// Номер байта, содержащего информацию о доступности параметра из потока данных.
        /// </summary>
        private const int DataAndAccessTypeIndex = 6;

        /// <summary>
        /// Raw parameter reply: a seven-byte prefix whose last byte packs type and access, then the
        /// value bytes.
        /// </summary>
        private readonly byte[] data;

        public GetSetParamResponseParserV2(byte[] data)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));
        }

        /// <summary>
        /// Данные параметра.
        /// </summary>
        public byte[] Data
        {
            get
            {
                // Value bytes start after the seven-byte prefix; for example a 10-byte reply
                // yields 3 value bytes.
                return !this.HasDataInside ? Enumerable.Empty<byte>().ToArray() : this.data.Skip(FullyAccessibleParameterLength).ToArray();
            }
        }

        /// <summary>
        /// Параметр защищён или не существует.
        /// </summary>
        public Boolean IsParamSecuredOrNotExist => this.data.Length <= FullyAccessibleParameterLength;

        /// <summary>
        /// Есть ли данные с параметром в стриме.
        /// </summary>
        public Boolean HasDataInside => this.data.Length > FullyAccessibleParameterLength;

        /// <summary>
        /// Есть ли доступ к параметру.
        /// </summary>
        public Boolean IsAccessible => this.AccessType != default;

        /// <summary>
        /// The low nibble of byte 6 is the data type; for example 0x21 gives type 1.
        /// </summary>
        public PARAM_DATA_TYPE DataType => this.IsParamSecuredOrNotExist ? default : (PARAM_DATA_TYPE)(this.data[DataAndAccessTypeIndex] & 0x0F);

        /// <summary>
        /// The high nibble of byte 6 is the access type; for example 0x21 gives access 2. Zero
        /// means no access.
        /// </summary>
        public PARAM_ACCESS_TYPE AccessType => this.IsParamSecuredOrNotExist ? default : (PARAM_ACCESS_TYPE)(this.data[DataAndAccessTypeIndex] >> 4);
    }

}
