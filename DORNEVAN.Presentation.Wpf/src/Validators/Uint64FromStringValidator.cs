/*
 * Accepts a string only if it parses as a ulong, 0 through 18446744073709551615, and anything else
 * fails.
 */
using DORNEVAN.I18N;

namespace DORNEVAN.Presentation.Wpf.Validators;

public class Uint64FromStringValidator : BaseValidator<string>
{
    protected override void ValidateObject(string value)
    {
        if (!ulong.TryParse(value, out var _))
        {
            throw new ValidationException(Validation.ValidationUint64Failed);
        }
    }
}
