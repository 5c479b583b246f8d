namespace dornevan.common.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://secureapi.upsidewireless.com/soap/SMS.asmx")]
        public string af_sms_ipipi_com_upsidewireless_secureapi_SMS {
            get {
                return ((string)(this["af_sms_ipipi_com_upsidewireless_secureapi_SMS"]));
            }
        }
        
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://secureapi.upsidewireless.com/soap/SMS.asmx")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string af_common_com_upsidewireless_secureapi_SMS {
            get {
                return ((string)(this["af_common_com_upsidewireless_secureapi_SMS"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://queue.example:8080/iDroneComAPI.asmx")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string af_common_QueueService_Communication {
            get {
                return ((string)(this["af_common_QueueService_Communication"]));
            }
        }
    }
}
