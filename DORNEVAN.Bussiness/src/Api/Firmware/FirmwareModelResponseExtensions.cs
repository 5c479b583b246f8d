/*
 * Extension that tells whether a firmware model response passed validation; it throws on a null
 * response rather than returning false.
 */
using DORNEVAN.Bussiness.Domain.Firmware;
using System;

namespace DORNEVAN.Bussiness.Api.Firmware;

public static class FirmwareModelResponseExtensions
{
    public static bool IsValidModel(this FirmwareModelResponse self)
    {
        ArgumentNullException.ThrowIfNull(self);

        return self.Validation == FirmwareValidation.Valid;
    }
}
