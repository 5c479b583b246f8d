namespace IglaLib.StmX;

/// <summary>
/// A parsed .xbin file: its header, its metadata and its bytes.
/// </summary>
public sealed class XBinFile
{
    public HeaderSection Header { get; }
    public MetadataSection Metadata { get; }
    public XBinBinaries Binaries { get; }

    internal XBinFile(HeaderSection header, MetadataSection metadata, XBinBinaries binaries)
    {
        Header = header;
        Metadata = metadata;
        Binaries = binaries;
    }
}

/// <summary>
/// The bytes of an .xbin file: the whole file and the firmware part after header and metadata.
/// </summary>
public sealed class XBinBinaries
{
    private readonly HeaderSection header;

    /// <summary>
    /// The whole file, as read.
    /// </summary>
    public ReadOnlyMemory<byte> Original { get; }

    internal XBinBinaries(HeaderSection header, ReadOnlyMemory<byte> original)
    {
        this.header = header;
        Original = original;
    }

    /// <summary>
    /// The whole file, as the app (DORNEVAN.Presentation.Wpf) hands it back to FlashDeviceStmXAsync.
    /// </summary>
    public static implicit operator byte[](XBinBinaries self) => self.Original.ToArray();

    public ReadOnlyMemory<byte> SkipHeaderAndMetadataAndTakeBinariesBytes() =>
        Original.Slice(HeaderSection.DataSize + (int)header.MetadataSize, (int)header.BinariesSize);
}

public static class XBinFileProvider
{
    /// <summary>
    /// Parses the bytes with <see cref="XBinFileParser"/>; its exceptions reach the caller.
    /// </summary>
    public static XBinFile CreateFromBytes(ReadOnlyMemory<byte> data)
    {
        var parser = XBinFileParser.FromBytes(data.ToArray());
        return new XBinFile(parser.Header, parser.Metadata, new XBinBinaries(parser.Header, parser.Binaries));
    }
}
