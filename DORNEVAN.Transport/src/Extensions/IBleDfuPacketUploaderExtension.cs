/*
 * Uploads a DFU package, given as separate init-packet and firmware streams, reporting progress as
 * a Percentage and honouring cancellation.
 */
namespace DORNEVAN.Transport.Extensions;

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Gress;

public interface IBleDfuPacketUploaderExtension
{
    ValueTask<Result> UploadDfuPackageAsync(
        Stream initPacketStream,
        Stream firmwarePacketStream,
        IProgress<Percentage> progress,
        CancellationToken cancellationToken);
}
