/*
 * Carries the message that BaseValidator places in a failed ValidationResult.
 */
using System;

namespace DORNEVAN.Presentation.Wpf.Validators
{
    public class ValidationException: Exception
    {
        public ValidationException(string description) : base(description)
        {
        }
    }
}
