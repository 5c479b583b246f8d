/*
 * Uploads a DFU package from two streams, an init packet and a firmware packet, reporting progress
 * as a percentage.
 */
using DORNEVAN.Common;
using Gress;
using System.IO;

namespace DORNEVAN.Transport.Extensions;

public interface IBleDfuPacketUploaderExtension
{
    ValueTask<Result> UploadDfuPackageAsync(
        Stream initPacketStream,
        Stream firmwarePacketStream,
        IProgress<Percentage> progress,
        CancellationToken cancellationToken);
}
