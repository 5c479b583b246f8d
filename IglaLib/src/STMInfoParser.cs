/*
 * Base class for the revision-specific STM parsers. ParseData keeps the raw bytes, replaces Info
 * with an empty STMFirmwareInfo, and then lets the subclass fill it in.
 */
namespace IglaLib
{
    public abstract class STMInfoParser
    {
        public abstract byte Revision { get; }
        public abstract int DataSize { get; }

        protected abstract void parseData(byte[] data);


        public byte[] Data { get; protected set; }
        public STMFirmwareInfo Info { get; set; }



        public void ParseData(byte[] data)
        {
            this.Data = data;
            this.Info = new STMFirmwareInfo();

            parseData(data);
        }
    }
}
