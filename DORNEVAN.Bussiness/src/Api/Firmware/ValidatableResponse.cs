/*
 * Base for firmware responses that hold a validation outcome; IsValid is true only for
 * FirmwareValidation.Valid, and every other value counts as invalid.
 */
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Api.Firmware;

public abstract class ValidatableResponse
{
    public FirmwareValidation Validation { get; }

    public bool IsValid => Validation == FirmwareValidation.Valid;

    protected ValidatableResponse(FirmwareValidation validation)
    {
        Validation = validation;
    }
}
