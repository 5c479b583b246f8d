/*
 * Accepts strings that parse as a uint no greater than 59, while non-numeric text or values like
 * "75" fail with the seconds message.
 */
using DORNEVAN.I18N;

namespace DORNEVAN.Presentation.Wpf.Validators;

public class TimeSpanSecondsValidator : BaseValidator<string>
{
    protected override void ValidateObject(string value)
    {
        if (!uint.TryParse(value, out var val))
        {
            throw new ValidationException(Validation.ValidationSecondsFailed);
        }
        if (val > 59)
        {
            throw new ValidationException(Validation.ValidationSecondsFailed);
        }
    }
}
