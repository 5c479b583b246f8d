/*
 * Accepts a string only if it parses as a uint, 0 through 4294967295, and anything else fails
 * validation.
 */
using DORNEVAN.I18N;


namespace DORNEVAN.Presentation.Wpf.Validators;

public class Uint32FromStringValidator : BaseValidator<string>
{
    protected override void ValidateObject(string value)
    {
        if (!uint.TryParse(value, out var _))
        {
            throw new ValidationException(Validation.ValidationUint32Failed);
        }
    }
}
