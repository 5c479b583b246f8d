/*
 * Integer result codes in two groups: Communication_* for web-service request outcomes, with 0
 * meaning success, and InternalError_* for failures inside the program. Both groups reuse the same
 * negative values, so a code can only be read together with its group.
 */
namespace dornevan.common
{
    public class ErrorCodes
    {
        public const int Communication_Success = 0;
        public const int Communication_AuthError = -1;
        public const int Communication_ReceptionError = -2;
        /// <summary>
        /// Listed out of numeric order; -6 is not between -2 and -3.
        /// </summary>
        public const int Communication_MissingParameterError = -6;
        public const int Communication_DataBaseError = -3;
        public const int Communication_FileSystemError = -4;
        public const int Communication_ZipCreationError = -5;

        /// <summary>
        /// -1 here is the same number as Communication_AuthError.
        /// </summary>
        public const int InternalError_Generic = -1;
        public const int InternalError_NoFiddler = -2;
        public const int InternalError_IiminitFailed = -3;
        public const int InternalError_ImageRecognitionError = -4;
        public const int InternalError_SensorIdMismatch = -5;
        public const int InternalError_NoFreeFirefoxProfiles = -6;
        public const int InternalError_NoIMacrosObject = -7;
        public const int InternalError_IimPlayReturnsMinusOne = -8;
        public const int InternalError_NoFreeChromeProfiles = -9;


    }
}
