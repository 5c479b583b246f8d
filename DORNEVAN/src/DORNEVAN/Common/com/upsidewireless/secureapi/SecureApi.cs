namespace dornevan.common.com.upsidewireless.secureapi {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SMSSoap", Namespace="http://upsidewireless.com/webservice/sms")]
    public class SMS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback Send_TestOperationCompleted;
        
        private System.Threading.SendOrPostCallback Send_PlainOperationCompleted;
        
        private System.Threading.SendOrPostCallback Send_Plain_DedicatedOperationCompleted;
        
        private System.Threading.SendOrPostCallback Send_Plain_DeferredOperationCompleted;
        
        private System.Threading.SendOrPostCallback Send_FlashOperationCompleted;
        
        private System.Threading.SendOrPostCallback Send_WAPPushOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddContactOperationCompleted;
        
        private System.Threading.SendOrPostCallback HLR_LookupOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public SMS() : base() {
            this.Url = "https://secureapi.upsidewireless.com/soap/SMS.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event Send_TestCompletedEventHandler Send_TestCompleted;
        
        /// <remarks/>
        public event Send_PlainCompletedEventHandler Send_PlainCompleted;
        
        /// <remarks/>
        public event Send_Plain_DedicatedCompletedEventHandler Send_Plain_DedicatedCompleted;
        
        /// <remarks/>
        public event Send_Plain_DeferredCompletedEventHandler Send_Plain_DeferredCompleted;
        
        /// <remarks/>
        public event Send_FlashCompletedEventHandler Send_FlashCompleted;
        
        /// <remarks/>
        public event Send_WAPPushCompletedEventHandler Send_WAPPushCompleted;
        
        /// <remarks/>
        public event AddContactCompletedEventHandler AddContactCompleted;
        
        /// <remarks/>
        public event HLR_LookupCompletedEventHandler HLR_LookupCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://upsidewireless.com/webservice/sms/Send_Test", RequestNamespace="http://upsidewireless.com/webservice/sms", ResponseNamespace="http://upsidewireless.com/webservice/sms", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SMSSendResult Send_Test(string token, string signature, string recipient, string message, SmsEncoding encoding) {
            object[] results = this.Invoke("Send_Test", new object[] {
                        token,
                        signature,
                        recipient,
                        message,
                        encoding});
            return ((SMSSendResult)(results[0]));
        }
        
        /// <remarks/>
        public void Send_TestAsync(string token, string signature, string recipient, string message, SmsEncoding encoding) {
            this.Send_TestAsync(token, signature, recipient, message, encoding, null);
        }
        
        /// <remarks/>
        public void Send_TestAsync(string token, string signature, string recipient, string message, SmsEncoding encoding, object userState) {
            if ((this.Send_TestOperationCompleted == null)) {
                this.Send_TestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSend_TestOperationCompleted);
            }
            this.InvokeAsync("Send_Test", new object[] {
                        token,
                        signature,
                        recipient,
                        message,
                        encoding}, this.Send_TestOperationCompleted, userState);
        }
        
        private void OnSend_TestOperationCompleted(object arg) {
            if ((this.Send_TestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Send_TestCompleted(this, new Send_TestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://upsidewireless.com/webservice/sms/Send_Plain", RequestNamespace="http://upsidewireless.com/webservice/sms", ResponseNamespace="http://upsidewireless.com/webservice/sms", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SMSSendResult Send_Plain(string token, string signature, string recipient, string message, SmsEncoding encoding) {
            object[] results = this.Invoke("Send_Plain", new object[] {
                        token,
                        signature,
                        recipient,
                        message,
                        encoding});
            return ((SMSSendResult)(results[0]));
        }
        
        /// <remarks/>
        public void Send_PlainAsync(string token, string signature, string recipient, string message, SmsEncoding encoding) {
            this.Send_PlainAsync(token, signature, recipient, message, encoding, null);
        }
        
        /// <remarks/>
        public void Send_PlainAsync(string token, string signature, string recipient, string message, SmsEncoding encoding, object userState) {
            if ((this.Send_PlainOperationCompleted == null)) {
                this.Send_PlainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSend_PlainOperationCompleted);
            }
            this.InvokeAsync("Send_Plain", new object[] {
                        token,
                        signature,
                        recipient,
                        message,
                        encoding}, this.Send_PlainOperationCompleted, userState);
        }
        
        private void OnSend_PlainOperationCompleted(object arg) {
            if ((this.Send_PlainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Send_PlainCompleted(this, new Send_PlainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://upsidewireless.com/webservice/sms/Send_Plain_Dedicated", RequestNamespace="http://upsidewireless.com/webservice/sms", ResponseNamespace="http://upsidewireless.com/webservice/sms", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SMSSendResult Send_Plain_Dedicated(string token, string signature, string recipient, string message, SmsEncoding encoding, string carrierCode, string dedicatedNumber, double tariff) {
            object[] results = this.Invoke("Send_Plain_Dedicated", new object[] {
                        token,
                        signature,
                        recipient,
                        message,
                        encoding,
                        carrierCode,
                        dedicatedNumber,
                        tariff});
            return ((SMSSendResult)(results[0]));
        }
        
        /// <remarks/>
        public void Send_Plain_DedicatedAsync(string token, string signature, string recipient, string message, SmsEncoding encoding, string carrierCode, string dedicatedNumber, double tariff) {
            this.Send_Plain_DedicatedAsync(token, signature, recipient, message, encoding, carrierCode, dedicatedNumber, tariff, null);
        }
        
        /// <remarks/>
        public void Send_Plain_DedicatedAsync(string token, string signature, string recipient, string message, SmsEncoding encoding, string carrierCode, string dedicatedNumber, double tariff, object userState) {
            if ((this.Send_Plain_DedicatedOperationCompleted == null)) {
                this.Send_Plain_DedicatedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSend_Plain_DedicatedOperationCompleted);
            }
            this.InvokeAsync("Send_Plain_Dedicated", new object[] {
                        token,
                        signature,
                        recipient,
                        message,
                        encoding,
                        carrierCode,
                        dedicatedNumber,
                        tariff}, this.Send_Plain_DedicatedOperationCompleted, userState);
        }
        
        private void OnSend_Plain_DedicatedOperationCompleted(object arg) {
            if ((this.Send_Plain_DedicatedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Send_Plain_DedicatedCompleted(this, new Send_Plain_DedicatedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://upsidewireless.com/webservice/sms/Send_Plain_Deferred", RequestNamespace="http://upsidewireless.com/webservice/sms", ResponseNamespace="http://upsidewireless.com/webservice/sms", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SMSSendResult Send_Plain_Deferred(string token, string signature, string recipient, string message, SmsEncoding encoding, int DelayHours, int DelayMinutes, string label) {
            object[] results = this.Invoke("Send_Plain_Deferred", new object[] {
                        token,
                        signature,
                        recipient,
                        message,
                        encoding,
                        DelayHours,
                        DelayMinutes,
                        label});
            return ((SMSSendResult)(results[0]));
        }
        
        /// <remarks/>
        public void Send_Plain_DeferredAsync(string token, string signature, string recipient, string message, SmsEncoding encoding, int DelayHours, int DelayMinutes, string label) {
            this.Send_Plain_DeferredAsync(token, signature, recipient, message, encoding, DelayHours, DelayMinutes, label, null);
        }
        
        /// <remarks/>
        public void Send_Plain_DeferredAsync(string token, string signature, string recipient, string message, SmsEncoding encoding, int DelayHours, int DelayMinutes, string label, object userState) {
            if ((this.Send_Plain_DeferredOperationCompleted == null)) {
                this.Send_Plain_DeferredOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSend_Plain_DeferredOperationCompleted);
            }
            this.InvokeAsync("Send_Plain_Deferred", new object[] {
                        token,
                        signature,
                        recipient,
                        message,
                        encoding,
                        DelayHours,
                        DelayMinutes,
                        label}, this.Send_Plain_DeferredOperationCompleted, userState);
        }
        
        private void OnSend_Plain_DeferredOperationCompleted(object arg) {
            if ((this.Send_Plain_DeferredCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Send_Plain_DeferredCompleted(this, new Send_Plain_DeferredCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://upsidewireless.com/webservice/sms/Send_Flash", RequestNamespace="http://upsidewireless.com/webservice/sms", ResponseNamespace="http://upsidewireless.com/webservice/sms", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SMSSendResult Send_Flash(string token, string signature, string recipient, string message) {
            object[] results = this.Invoke("Send_Flash", new object[] {
                        token,
                        signature,
                        recipient,
                        message});
            return ((SMSSendResult)(results[0]));
        }
        
        /// <remarks/>
        public void Send_FlashAsync(string token, string signature, string recipient, string message) {
            this.Send_FlashAsync(token, signature, recipient, message, null);
        }
        
        /// <remarks/>
        public void Send_FlashAsync(string token, string signature, string recipient, string message, object userState) {
            if ((this.Send_FlashOperationCompleted == null)) {
                this.Send_FlashOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSend_FlashOperationCompleted);
            }
            this.InvokeAsync("Send_Flash", new object[] {
                        token,
                        signature,
                        recipient,
                        message}, this.Send_FlashOperationCompleted, userState);
        }
        
        private void OnSend_FlashOperationCompleted(object arg) {
            if ((this.Send_FlashCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Send_FlashCompleted(this, new Send_FlashCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://upsidewireless.com/webservice/sms/Send_WAPPush", RequestNamespace="http://upsidewireless.com/webservice/sms", ResponseNamespace="http://upsidewireless.com/webservice/sms", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SMSSendResult Send_WAPPush(string token, string signature, string recipient, string title, string url) {
            object[] results = this.Invoke("Send_WAPPush", new object[] {
                        token,
                        signature,
                        recipient,
                        title,
                        url});
            return ((SMSSendResult)(results[0]));
        }
        
        /// <remarks/>
        public void Send_WAPPushAsync(string token, string signature, string recipient, string title, string url) {
            this.Send_WAPPushAsync(token, signature, recipient, title, url, null);
        }
        
        /// <remarks/>
        public void Send_WAPPushAsync(string token, string signature, string recipient, string title, string url, object userState) {
            if ((this.Send_WAPPushOperationCompleted == null)) {
                this.Send_WAPPushOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSend_WAPPushOperationCompleted);
            }
            this.InvokeAsync("Send_WAPPush", new object[] {
                        token,
                        signature,
                        recipient,
                        title,
                        url}, this.Send_WAPPushOperationCompleted, userState);
        }
        
        private void OnSend_WAPPushOperationCompleted(object arg) {
            if ((this.Send_WAPPushCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Send_WAPPushCompleted(this, new Send_WAPPushCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://upsidewireless.com/webservice/sms/AddContact", RequestNamespace="http://upsidewireless.com/webservice/sms", ResponseNamespace="http://upsidewireless.com/webservice/sms", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SMSContactResult AddContact(string token, string signature, string mobile, string type, string email, string firstname, string lastname, string address, string city, string zipcode, string landline, string title, string role, string organization) {
            object[] results = this.Invoke("AddContact", new object[] {
                        token,
                        signature,
                        mobile,
                        type,
                        email,
                        firstname,
                        lastname,
                        address,
                        city,
                        zipcode,
                        landline,
                        title,
                        role,
                        organization});
            return ((SMSContactResult)(results[0]));
        }
        
        /// <remarks/>
        public void AddContactAsync(string token, string signature, string mobile, string type, string email, string firstname, string lastname, string address, string city, string zipcode, string landline, string title, string role, string organization) {
            this.AddContactAsync(token, signature, mobile, type, email, firstname, lastname, address, city, zipcode, landline, title, role, organization, null);
        }
        
        /// <remarks/>
        public void AddContactAsync(string token, string signature, string mobile, string type, string email, string firstname, string lastname, string address, string city, string zipcode, string landline, string title, string role, string organization, object userState) {
            if ((this.AddContactOperationCompleted == null)) {
                this.AddContactOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddContactOperationCompleted);
            }
            this.InvokeAsync("AddContact", new object[] {
                        token,
                        signature,
                        mobile,
                        type,
                        email,
                        firstname,
                        lastname,
                        address,
                        city,
                        zipcode,
                        landline,
                        title,
                        role,
                        organization}, this.AddContactOperationCompleted, userState);
        }
        
        private void OnAddContactOperationCompleted(object arg) {
            if ((this.AddContactCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddContactCompleted(this, new AddContactCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://upsidewireless.com/webservice/sms/HLR_Lookup", RequestNamespace="http://upsidewireless.com/webservice/sms", ResponseNamespace="http://upsidewireless.com/webservice/sms", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public HLRLookupResult HLR_Lookup(string token, string signature, string number) {
            object[] results = this.Invoke("HLR_Lookup", new object[] {
                        token,
                        signature,
                        number});
            return ((HLRLookupResult)(results[0]));
        }
        
        /// <remarks/>
        public void HLR_LookupAsync(string token, string signature, string number) {
            this.HLR_LookupAsync(token, signature, number, null);
        }
        
        /// <remarks/>
        public void HLR_LookupAsync(string token, string signature, string number, object userState) {
            if ((this.HLR_LookupOperationCompleted == null)) {
                this.HLR_LookupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHLR_LookupOperationCompleted);
            }
            this.InvokeAsync("HLR_Lookup", new object[] {
                        token,
                        signature,
                        number}, this.HLR_LookupOperationCompleted, userState);
        }
        
        private void OnHLR_LookupOperationCompleted(object arg) {
            if ((this.HLR_LookupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HLR_LookupCompleted(this, new HLR_LookupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://upsidewireless.com/webservice/sms")]
    public class SMSSendResult {
        
        private bool isOkField;
        
        private string trackingIdField;
        
        private string numberField;
        
        private string convertedNumberField;
        
        private bool deferUntilOccursInThePastField;
        
        private bool messageIsEmptyField;
        
        private bool tooManyMessagesField;
        
        private bool invalidCountryCodeField;
        
        private bool isBlockedField;
        
        private string blockedReasonField;
        
        private bool balanceIsZeroField;
        
        private bool invalidCarrierCodeField;
        
        /// <remarks/>
        public bool isOk {
            get {
                return this.isOkField;
            }
            set {
                this.isOkField = value;
            }
        }
        
        /// <remarks/>
        public string trackingId {
            get {
                return this.trackingIdField;
            }
            set {
                this.trackingIdField = value;
            }
        }
        
        /// <remarks/>
        public string number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        /// <remarks/>
        public string convertedNumber {
            get {
                return this.convertedNumberField;
            }
            set {
                this.convertedNumberField = value;
            }
        }
        
        /// <remarks/>
        public bool deferUntilOccursInThePast {
            get {
                return this.deferUntilOccursInThePastField;
            }
            set {
                this.deferUntilOccursInThePastField = value;
            }
        }
        
        /// <remarks/>
        public bool messageIsEmpty {
            get {
                return this.messageIsEmptyField;
            }
            set {
                this.messageIsEmptyField = value;
            }
        }
        
        /// <remarks/>
        public bool tooManyMessages {
            get {
                return this.tooManyMessagesField;
            }
            set {
                this.tooManyMessagesField = value;
            }
        }
        
        /// <remarks/>
        public bool invalidCountryCode {
            get {
                return this.invalidCountryCodeField;
            }
            set {
                this.invalidCountryCodeField = value;
            }
        }
        
        /// <remarks/>
        public bool isBlocked {
            get {
                return this.isBlockedField;
            }
            set {
                this.isBlockedField = value;
            }
        }
        
        /// <remarks/>
        public string BlockedReason {
            get {
                return this.blockedReasonField;
            }
            set {
                this.blockedReasonField = value;
            }
        }
        
        /// <remarks/>
        public bool balanceIsZero {
            get {
                return this.balanceIsZeroField;
            }
            set {
                this.balanceIsZeroField = value;
            }
        }
        
        /// <remarks/>
        public bool invalidCarrierCode {
            get {
                return this.invalidCarrierCodeField;
            }
            set {
                this.invalidCarrierCodeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://upsidewireless.com/webservice/sms")]
    public class HLRLookupResultObject {
        
        private string statusField;
        
        private string numberField;
        
        private string iMSIField;
        
        private string mCCField;
        
        private string mNCField;
        
        private string operatorNameField;
        
        private string operatorCountryField;
        
        private string mSCField;
        
        private string mscOperatorField;
        
        private string mscMCCField;
        
        private string mscMNCField;
        
        private string mscCountryField;
        
        private string mscLocationField;
        
        private string messageField;
        
        /// <remarks/>
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        public string number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        /// <remarks/>
        public string IMSI {
            get {
                return this.iMSIField;
            }
            set {
                this.iMSIField = value;
            }
        }
        
        /// <remarks/>
        public string MCC {
            get {
                return this.mCCField;
            }
            set {
                this.mCCField = value;
            }
        }
        
        /// <remarks/>
        public string MNC {
            get {
                return this.mNCField;
            }
            set {
                this.mNCField = value;
            }
        }
        
        /// <remarks/>
        public string operatorName {
            get {
                return this.operatorNameField;
            }
            set {
                this.operatorNameField = value;
            }
        }
        
        /// <remarks/>
        public string operatorCountry {
            get {
                return this.operatorCountryField;
            }
            set {
                this.operatorCountryField = value;
            }
        }
        
        /// <remarks/>
        public string MSC {
            get {
                return this.mSCField;
            }
            set {
                this.mSCField = value;
            }
        }
        
        /// <remarks/>
        public string mscOperator {
            get {
                return this.mscOperatorField;
            }
            set {
                this.mscOperatorField = value;
            }
        }
        
        /// <remarks/>
        public string mscMCC {
            get {
                return this.mscMCCField;
            }
            set {
                this.mscMCCField = value;
            }
        }
        
        /// <remarks/>
        public string mscMNC {
            get {
                return this.mscMNCField;
            }
            set {
                this.mscMNCField = value;
            }
        }
        
        /// <remarks/>
        public string mscCountry {
            get {
                return this.mscCountryField;
            }
            set {
                this.mscCountryField = value;
            }
        }
        
        /// <remarks/>
        public string mscLocation {
            get {
                return this.mscLocationField;
            }
            set {
                this.mscLocationField = value;
            }
        }
        
        /// <remarks/>
        public string message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://upsidewireless.com/webservice/sms")]
    public class HLRLookupResult {
        
        private bool isOkField;
        
        private string numberField;
        
        private string messageField;
        
        private HLRLookupResultObject resultField;
        
        /// <remarks/>
        public bool isOk {
            get {
                return this.isOkField;
            }
            set {
                this.isOkField = value;
            }
        }
        
        /// <remarks/>
        public string number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        /// <remarks/>
        public string message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        /// <remarks/>
        public HLRLookupResultObject result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://upsidewireless.com/webservice/sms")]
    public class SMSContactResult {
        
        private bool isOkField;
        
        private string numberField;
        
        private string messageField;
        
        /// <remarks/>
        public bool isOk {
            get {
                return this.isOkField;
            }
            set {
                this.isOkField = value;
            }
        }
        
        /// <remarks/>
        public string number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        /// <remarks/>
        public string message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
    }
}
