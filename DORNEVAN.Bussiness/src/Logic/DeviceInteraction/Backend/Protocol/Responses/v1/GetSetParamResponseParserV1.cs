namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

using System.Buffers.Binary;

using Author.GlobalConf;

/// <summary>
/// Reads a parameter get or set reply by fixed offsets. The length of the buffer decides whether
/// the parameter is hidden, present without a value, or present with data.
/// </summary>
internal class GetSetParamResponseParserV1
{
    /// <summary>
    /// A reply of 5 bytes or fewer means the parameter is secured or does not exist.
    /// </summary>
    private const int MessageSizeIfParamSecuredOrNotExists = 5;
    /// <summary>
    /// Byte 5 is the last fixed byte. Any value data starts at offset 6.
    /// </summary>
    private const int FullyAccessibleParameterLength = 6;
    private const int ParamIdIndex = 3;
    private const int DataAndAccessTypeIndex = 5;
    private readonly ReadOnlyMemory<byte> data;

    public GetSetParamResponseParserV1(ReadOnlyMemory<byte> data)
    {
        this.data = data;
    }

    /// <summary>
    /// Gets data.
    /// <para>
    /// If parameter data type is ASCII, contents will be not null terminated string in byte repsresentation.
    /// </para>
    /// <para>
    /// If parameter data type is BOOL, value of bool will be 0 or 1 byte
    /// </para>
    /// <para> If parameter is secured, content will be empty.</para>
    /// </summary>
    public byte[] Data
    {
        get
        {
            if (!this.HasDataInside)
            {
                // Returns an empty array rather than null whenever the reply has no bytes beyond
                // offset 5.
                return Enumerable.Empty<byte>().ToArray();
            }

            // Everything from offset 6 to the end is the value. For example, an 8-byte reply
            // yields 2 data bytes.
            return this.data.Slice(FullyAccessibleParameterLength).ToArray();
        }
    }

    /// <summary>
    /// Gets a value indicating whether param is secured.
    /// </summary>
    public bool IsParamSecuredOrNotExist
    {
        // Lengths 0 to 5 all land here, including an empty buffer.
        get { return this.data.Length <= MessageSizeIfParamSecuredOrNotExists; }
    }

    /// <summary>
    /// Gets a value indicating whether this param has data inside.
    /// </summary>
    public bool HasDataInside
    {
        // True only above 6 bytes. A reply of exactly 6 bytes has a type and access byte but no
        // value.
        get { return this.data.Length > FullyAccessibleParameterLength; }
    }

    /// <summary>
    /// Gets a value indicating whether This param has an access.
    /// </summary>
    public bool IsAccessible
    {
        // Hidden parameters, including secured or missing ones, report as not accessible.
        get { return (short)this.AccessType is not (short)PARAM_ACCESS_TYPE.PARAM_ACCESS_HIDDEN; }
    }

    /// <summary>
    /// Gets a parameter ID.
    /// </summary>
    public PARAM_ID_TYPE ParamId
    {
        get
        {
            // Reads bytes 3 and 4 as a little-endian 16-bit id. No length check is made here.
            var id = BinaryPrimitives.ReadUInt16LittleEndian(this.data.Slice(ParamIdIndex).Span);
            return (PARAM_ID_TYPE)id;
        }
    }

    /// <summary>
    /// Gets data type of a parameter.
    /// </summary>
    public PARAM_DATA_TYPE DataType
    {
        get
        {
            if (this.IsParamSecuredOrNotExist)
            {
                // Secured or missing parameters report PARAM_LEN_BUF instead of reading byte 5,
                // which may not exist.
                return PARAM_DATA_TYPE.PARAM_LEN_BUF;
            }

            // The low nibble of byte 5 holds the data type. For example, 0x31 gives type 1.
            byte paramDataTypeByte = (byte)(this.data.Span[DataAndAccessTypeIndex] & 0x0F);
            return (PARAM_DATA_TYPE)paramDataTypeByte;
        }
    }

    /// <summary>
    /// Gets access type of a parameter.
    /// </summary>
    public PARAM_ACCESS_TYPE AccessType
    {
        get
        {
            if (this.IsParamSecuredOrNotExist)
            {
                // Returns the hidden access type without reading byte 5 when the reply is too
                // short to hold it.
                return PARAM_ACCESS_TYPE.PARAM_ACCESS_HIDDEN;
            }

            // The high nibble of byte 5 holds the access type. For example, 0x31 gives access 3.
            byte accessTypeByte = (byte)(this.data.Span[DataAndAccessTypeIndex] >> 4);
            return (PARAM_ACCESS_TYPE)accessTypeByte;
        }
    }
}
