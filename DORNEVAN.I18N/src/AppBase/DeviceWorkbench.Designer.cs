namespace DORNEVAN.I18N.AppBase {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written in the form the StronglyTypedResourceBuilder gives, for DeviceWorkbench.resx beside it.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class DeviceWorkbench {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DeviceWorkbench() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DORNEVAN.I18N.AppBase.DeviceWorkbench", typeof(DeviceWorkbench).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AdvancedOptionIgnoreButtonLearningButtonTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionIgnoreButtonLearningButtonTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsDFUResultFailureText {
            get {
                return ResourceManager.GetString("AdvancedOptionsDFUResultFailureText", resourceCulture);
            }
        }

        public static string AdvancedOptionsDFUResultSuccessText {
            get {
                return ResourceManager.GetString("AdvancedOptionsDFUResultSuccessText", resourceCulture);
            }
        }

        public static string AdvancedOptionsDFUSwitchButtonTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsDFUSwitchButtonTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsDFUUpdateTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsDFUUpdateTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsResetSettingsTimeoutTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsResetSettingsTimeoutTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsSwitchToKeyFobsPairingModeFailureText {
            get {
                return ResourceManager.GetString("AdvancedOptionsSwitchToKeyFobsPairingModeFailureText", resourceCulture);
            }
        }

        public static string AdvancedOptionsSwitchToKeyFobsPairingModeTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsSwitchToKeyFobsPairingModeTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsSwitchToPhonePairingModeSuccessClassicText {
            get {
                return ResourceManager.GetString("AdvancedOptionsSwitchToPhonePairingModeSuccessClassicText", resourceCulture);
            }
        }

        public static string AdvancedOptionsSwitchToPhonePairingModeSuccessHidText {
            get {
                return ResourceManager.GetString("AdvancedOptionsSwitchToPhonePairingModeSuccessHidText", resourceCulture);
            }
        }

        public static string AdvancedOptionsSwitchToPhonesPairingModeFailureText {
            get {
                return ResourceManager.GetString("AdvancedOptionsSwitchToPhonesPairingModeFailureText", resourceCulture);
            }
        }

        public static string AdvancedOptionsSwitchToPhonesPairingModeTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsSwitchToPhonesPairingModeTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsSwitchToServiceModeSuccessTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsSwitchToServiceModeSuccessTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsUserWarningButtonCleanDoneFailureTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsUserWarningButtonCleanDoneFailureTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsUserWarningButtonCleanDoneSuccessTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsUserWarningButtonCleanDoneSuccessTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsUserWarningButtonCleanDoneTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsUserWarningButtonCleanDoneTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsUserWarningButtonCleanHeaderTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsUserWarningButtonCleanHeaderTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsUserWarningButtonStartDoneFailureTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsUserWarningButtonStartDoneFailureTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsUserWarningButtonStartDoneSuccessTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsUserWarningButtonStartDoneSuccessTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsUserWarningButtonStartDoneTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsUserWarningButtonStartDoneTitle", resourceCulture);
            }
        }

        public static string AdvancedOptionsUserWarningButtonTrainingHeaderTitle {
            get {
                return ResourceManager.GetString("AdvancedOptionsUserWarningButtonTrainingHeaderTitle", resourceCulture);
            }
        }

        public static string FlashClassicLogBlockFlashError2 {
            get {
                return ResourceManager.GetString("FlashClassicLogBlockFlashError2", resourceCulture);
            }
        }

        public static string FlashClassicLogBlockFlashed2 {
            get {
                return ResourceManager.GetString("FlashClassicLogBlockFlashed2", resourceCulture);
            }
        }

        public static string FlashFirmwareFlashingLabelTitle {
            get {
                return ResourceManager.GetString("FlashFirmwareFlashingLabelTitle", resourceCulture);
            }
        }

        public static string FlashFlashingCancelledNotificationTitle {
            get {
                return ResourceManager.GetString("FlashFlashingCancelledNotificationTitle", resourceCulture);
            }
        }

        public static string FlashFlashingDoneNotificationTitle {
            get {
                return ResourceManager.GetString("FlashFlashingDoneNotificationTitle", resourceCulture);
            }
        }

        public static string FlashFlashingFailureNotificationTitle {
            get {
                return ResourceManager.GetString("FlashFlashingFailureNotificationTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Firmware files (*.hex;*.bin;*.xbin)|*.hex;*.bin;*.xbin.
        /// </summary>
        public static string FlashSelectFirmwareFilter {
            get {
                return ResourceManager.GetString("FlashSelectFirmwareFilter", resourceCulture);
            }
        }

        public static string FlashValidateCompabilityDIfferentRevision {
            get {
                return ResourceManager.GetString("FlashValidateCompabilityDIfferentRevision", resourceCulture);
            }
        }

        public static string FlashValidateCompabilityDIfferentTypes {
            get {
                return ResourceManager.GetString("FlashValidateCompabilityDIfferentTypes", resourceCulture);
            }
        }

        public static string FlashValidateCompabilityErrorCRCTitle {
            get {
                return ResourceManager.GetString("FlashValidateCompabilityErrorCRCTitle", resourceCulture);
            }
        }

        public static string FlashValidateCompabilityFlasherVersion2 {
            get {
                return ResourceManager.GetString("FlashValidateCompabilityFlasherVersion2", resourceCulture);
            }
        }

        public static string FlashValidateCompabilityNRFVersion1 {
            get {
                return ResourceManager.GetString("FlashValidateCompabilityNRFVersion1", resourceCulture);
            }
        }

        public static string FlashValidateCompabilityOldFirmwareNewHardwareTitle {
            get {
                return ResourceManager.GetString("FlashValidateCompabilityOldFirmwareNewHardwareTitle", resourceCulture);
            }
        }

        public static string FlashValidateCompatibilityErrorMakeBinaryTitle {
            get {
                return ResourceManager.GetString("FlashValidateCompatibilityErrorMakeBinaryTitle", resourceCulture);
            }
        }

        public static string FlashValidateCompatibilityErrorParsingTitle {
            get {
                return ResourceManager.GetString("FlashValidateCompatibilityErrorParsingTitle", resourceCulture);
            }
        }

        public static string FlashValidateCompatibilityFileReadErrorTitle {
            get {
                return ResourceManager.GetString("FlashValidateCompatibilityFileReadErrorTitle", resourceCulture);
            }
        }

        public static string FlashValidateCompatibilityInvalidFileSizeTitle {
            get {
                return ResourceManager.GetString("FlashValidateCompatibilityInvalidFileSizeTitle", resourceCulture);
            }
        }

        public static string FlashValidateCompatibilityInvalidMetadataRevisionTitle {
            get {
                return ResourceManager.GetString("FlashValidateCompatibilityInvalidMetadataRevisionTitle", resourceCulture);
            }
        }

        public static string FlashValidateCompatibilityParseMetadataErrorTitle {
            get {
                return ResourceManager.GetString("FlashValidateCompatibilityParseMetadataErrorTitle", resourceCulture);
            }
        }

        public static string FlashValidateCompatibilityUnknownErrorTitle {
            get {
                return ResourceManager.GetString("FlashValidateCompatibilityUnknownErrorTitle", resourceCulture);
            }
        }

        public static string FlashValidateFileNotFoundTitle {
            get {
                return ResourceManager.GetString("FlashValidateFileNotFoundTitle", resourceCulture);
            }
        }

        public static string FlashValidateFileNotSupportedTitle {
            get {
                return ResourceManager.GetString("FlashValidateFileNotSupportedTitle", resourceCulture);
            }
        }

        public static string KeyCalculationRemoteAutostartLearnFailureText {
            get {
                return ResourceManager.GetString("KeyCalculationRemoteAutostartLearnFailureText", resourceCulture);
            }
        }

        public static string KeyCalculationRemoteAutostartLearnNotSupportedText {
            get {
                return ResourceManager.GetString("KeyCalculationRemoteAutostartLearnNotSupportedText", resourceCulture);
            }
        }

        public static string KeyCalculationRemoteAutostartLearnSuccessText {
            get {
                return ResourceManager.GetString("KeyCalculationRemoteAutostartLearnSuccessText", resourceCulture);
            }
        }

        public static string KeyCalculationRemoteAutostartLearnTitleText {
            get {
                return ResourceManager.GetString("KeyCalculationRemoteAutostartLearnTitleText", resourceCulture);
            }
        }
    }
}
