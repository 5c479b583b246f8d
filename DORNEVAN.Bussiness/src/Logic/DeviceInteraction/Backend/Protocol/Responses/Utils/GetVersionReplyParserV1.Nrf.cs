/*
 * Parses a protocol v1 NRF firmware-version reply into a FirmwareNumericVersion. Only replies of
 * exactly 6 or 8 bytes count as valid, and the length also picks the layout. Six-byte replies hold
 * two one-byte fields and eight-byte replies hold two 16-bit fields, and the patch number is
 * always 0.
 */
using System;
using System.Buffers.Binary;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils
{
    internal class GetVersionReplyParserV1 : GetVersionReplyParserV1Base<FirmwareNumericVersion>
    {
        private const int MessageSizeNew = 8;
        private const int MessageSizeOld = 6;
        private const int VersionSizeOld = 2;
        private const int VersionSizeNew = 4;

        public GetVersionReplyParserV1(ReadOnlyMemory<Byte> data)
            : base(Author.GlobalConf.FW_VERSION_TYPE.FOTA_VER_TYPE_NODIC, data) { }

        protected override ProtocolResult<FirmwareNumericVersion> ParseExact()
        {
            // Eight-byte replies take 4 version bytes and six-byte replies take 2, so in both
            // layouts the slice runs from byte 4 to the last byte of the reply.
            var versionSize = this.IsFirmwareMessageNew ? VersionSizeNew : VersionSizeOld;

            // The version starts at byte 4. In 8-byte replies both 16-bit fields are big-endian; for
            // example 00 02 00 05 gives 2.5.
            var v = this.Data.Span.Slice(0 + 4, versionSize);

            // Old 6-byte replies carry one byte each for major and minor, so 07 09 gives 7.9.
            var major = v.Length == VersionSizeOld ? v[0] : BinaryPrimitives.ReadInt16BigEndian(v.Slice(0, 2));
            var minor = v.Length == VersionSizeOld ? v[1] : BinaryPrimitives.ReadInt16BigEndian(v.Slice(2, 2));

            // The reply carries no third component, so the patch part is always 0.
            var version = new FirmwareNumericVersion(major, minor, 0);
            return ProtocolResult<FirmwareNumericVersion>.ValidResult(ProtocolVersion.v1, version);
        }

        /// <summary>
        /// Any length other than 6 or 8 fails this check, and InvalidHeaderLengthMessage then
        /// reports both allowed sizes.
        /// </summary>
        protected override Boolean IsValidHeaderLength => this.IsFirmwareMessageNew || this.IsFirmwareMessageOld;

        protected override string InvalidHeaderLengthMessage =>
            @$"Input message length [{this.Data.Length}]; Required message length: for new messages [{MessageSizeNew}] or for old messages [{MessageSizeOld}]";

        private Boolean IsFirmwareMessageNew => this.Data.Length == MessageSizeNew;
        private Boolean IsFirmwareMessageOld => this.Data.Length == MessageSizeOld;
    }
}
