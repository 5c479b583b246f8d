/*
 * Contract for one metadata revision: ParseData fills Info from a buffer at a given position, Data
 * serializes Info back, and IsValidDataSize checks a declared block size.
 */
namespace IglaLib.StmX
{
	public abstract class MetadataSectionParser
	{
		public MetadataSection Info { get; set; } = new MetadataSection();

		public abstract byte Revision { get; }
		public abstract int DataSize { get; }

		public abstract void ParseData(byte[] data, int pos);

		public abstract byte[] Data();

		public abstract bool IsValidDataSize(uint dataSize);

	}// class.
}
