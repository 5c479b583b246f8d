/*
 * Accepts a string only if it parses as a byte, 0 through 255, so "256" or "abc" fails validation.
 */
using DORNEVAN.I18N;

namespace DORNEVAN.Presentation.Wpf.Validators;

public class Uint8FromStringValidator : BaseValidator<string>
{
    protected override void ValidateObject(string value)
    {
        if (!byte.TryParse(value, out var _))
        {
            throw new ValidationException(Validation.ValidationUint16Failed);
        }
    }
}
