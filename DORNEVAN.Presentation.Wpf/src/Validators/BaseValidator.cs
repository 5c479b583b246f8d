/*
 * Base for WPF validation rules that take values of type T. Validate rejects other types, runs
 * ValidateObject, and turns a thrown ValidationException into an invalid result carrying its
 * message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace DORNEVAN.Presentation.Wpf.Validators
{
    public abstract class BaseValidator<T> : ValidationRule
    {
        protected abstract void ValidateObject(T value);


        public sealed override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is not T)
            {
                // Null also fails here, with no error content.
                return new ValidationResult(false, null);
            }

            T val = (T)value;
            try
            {
                ValidateObject(val);
            }
            catch (ValidationException ex)
            {
                return new ValidationResult(false, ex.Message);
            }
            return new ValidationResult(true, null);
        }
    }
}
