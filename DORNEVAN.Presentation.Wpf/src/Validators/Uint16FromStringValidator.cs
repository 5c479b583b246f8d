/*
 * Accepts a string only if it parses as a ushort, 0 through 65535, so "65536" fails validation.
 */
using DORNEVAN.I18N;

namespace DORNEVAN.Presentation.Wpf.Validators;

public class Uint16FromStringValidator : BaseValidator<string>
{
    protected override void ValidateObject(string value)
    {
        if (!ushort.TryParse(value, out var _))
        {
            throw new ValidationException(Validation.ValidationUint16Failed);
        }
    }
}
