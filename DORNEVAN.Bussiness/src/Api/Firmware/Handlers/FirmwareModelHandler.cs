/*
 * Loads a firmware file through FirmwareLoaderService and hands back its validation, type and
 * model unchanged as a FirmwareModelResponse.
 */
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Bussiness.Logic.Firmware;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using System.Buffers;
using System.Collections.Immutable;
using System.IO.Compression;
using System.Security.Cryptography;

namespace DORNEVAN.Bussiness.Api.Firmware.Handlers;

internal class FirmwareModelHandler :
    IQueryHandler<FirmwareModelRequest, FirmwareModelResponse>
{
    public async ValueTask<FirmwareModelResponse> HandleAsync(FirmwareModelRequest request, CancellationToken ct = default)
    {
        // A token that is already cancelled skips loading and reports InvalidFileType with Unknown
        // type and a default model, so callers see a cancelled request as an invalid file.
        if (ct.IsCancellationRequested)
        {
            return new FirmwareModelResponse(FirmwareValidation.InvalidFileType, FirmwareType.Unknown, default);
        }

        var result = await FirmwareLoaderService.RunAsync(request.Path, ct).FreeContext();

        return new FirmwareModelResponse(result.Validation, result.Type, result.Model);
    }
}
