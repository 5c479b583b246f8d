/*
 * Accepts a string that parses as an unsigned integer from 0 to 59, so "60" or "-1" fails with the
 * minutes message.
 */
using DORNEVAN.I18N;

namespace DORNEVAN.Presentation.Wpf.Validators;

public class TimeSpanMinutesValidator : BaseValidator<string>
{
    protected override void ValidateObject(string obj)
    {
        if (!uint.TryParse(obj, out var val))
        {
            throw new ValidationException(Validation.ValidationMinutesFailed);
        }
        if (val > 59)
        {
            throw new ValidationException(Validation.ValidationMinutesFailed);
        }
    }
}
