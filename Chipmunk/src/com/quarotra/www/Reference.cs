namespace Chipmunk.com.quarotra.www {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Data;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ChipmunkSoap", Namespace="http://www.quarotra.com/")]
    public class Chipmunk : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private QuaroTraHeaders quaroTraHeadersValueField;
        
        private System.Threading.SendOrPostCallback SubmitErrorOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPluginListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPluginList2OperationCompleted;
        
        private System.Threading.SendOrPostCallback SubmitFeedbackOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public Chipmunk() {
            this.Url = global::Chipmunk.Properties.Settings.Default.WebService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public QuaroTraHeaders QuaroTraHeadersValue {
            get {
                return this.quaroTraHeadersValueField;
            }
            set {
                this.quaroTraHeadersValueField = value;
            }
        }
        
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
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event SubmitErrorCompletedEventHandler SubmitErrorCompleted;
        
        public event GetPluginListCompletedEventHandler GetPluginListCompleted;
        
        public event GetPluginList2CompletedEventHandler GetPluginList2Completed;
        
        public event SubmitFeedbackCompletedEventHandler SubmitFeedbackCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quarotra.com/SubmitError", RequestNamespace="http://www.quarotra.com/", ResponseNamespace="http://www.quarotra.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("QuaroTraHeadersValue")]
        public bool SubmitError(string exception) {
            object[] results = this.Invoke("SubmitError", new object[] {
                        exception});
            return ((bool)(results[0]));
        }
        
        public void SubmitErrorAsync(string exception) {
            this.SubmitErrorAsync(exception, null);
        }
        
        public void SubmitErrorAsync(string exception, object userState) {
            if ((this.SubmitErrorOperationCompleted == null)) {
                this.SubmitErrorOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitErrorOperationCompleted);
            }
            this.InvokeAsync("SubmitError", new object[] {
                        exception}, this.SubmitErrorOperationCompleted, userState);
        }
        
        private void OnSubmitErrorOperationCompleted(object arg) {
            if ((this.SubmitErrorCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SubmitErrorCompleted(this, new SubmitErrorCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapHeaderAttribute("QuaroTraHeadersValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quarotra.com/GetPluginList", RequestNamespace="http://www.quarotra.com/", ResponseNamespace="http://www.quarotra.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetPluginList() {
            object[] results = this.Invoke("GetPluginList", new object[0]);
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetPluginListAsync() {
            this.GetPluginListAsync(null);
        }
        
        public void GetPluginListAsync(object userState) {
            if ((this.GetPluginListOperationCompleted == null)) {
                this.GetPluginListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPluginListOperationCompleted);
            }
            this.InvokeAsync("GetPluginList", new object[0], this.GetPluginListOperationCompleted, userState);
        }
        
        private void OnGetPluginListOperationCompleted(object arg) {
            if ((this.GetPluginListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPluginListCompleted(this, new GetPluginListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quarotra.com/GetPluginList2", RequestNamespace="http://www.quarotra.com/", ResponseNamespace="http://www.quarotra.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("QuaroTraHeadersValue")]
        public System.Data.DataSet GetPluginList2() {
            object[] results = this.Invoke("GetPluginList2", new object[0]);
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetPluginList2Async() {
            this.GetPluginList2Async(null);
        }
        
        public void GetPluginList2Async(object userState) {
            if ((this.GetPluginList2OperationCompleted == null)) {
                this.GetPluginList2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPluginList2OperationCompleted);
            }
            this.InvokeAsync("GetPluginList2", new object[0], this.GetPluginList2OperationCompleted, userState);
        }
        
        private void OnGetPluginList2OperationCompleted(object arg) {
            if ((this.GetPluginList2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPluginList2Completed(this, new GetPluginList2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quarotra.com/SubmitFeedback", RequestNamespace="http://www.quarotra.com/", ResponseNamespace="http://www.quarotra.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("QuaroTraHeadersValue")]
        public bool SubmitFeedback(string name, string email, string subject, string text, FeedbackType feedbackType) {
            object[] results = this.Invoke("SubmitFeedback", new object[] {
                        name,
                        email,
                        subject,
                        text,
                        feedbackType});
            return ((bool)(results[0]));
        }
        
        public void SubmitFeedbackAsync(string name, string email, string subject, string text, FeedbackType feedbackType) {
            this.SubmitFeedbackAsync(name, email, subject, text, feedbackType, null);
        }
        
        public void SubmitFeedbackAsync(string name, string email, string subject, string text, FeedbackType feedbackType, object userState) {
            if ((this.SubmitFeedbackOperationCompleted == null)) {
                this.SubmitFeedbackOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitFeedbackOperationCompleted);
            }
            this.InvokeAsync("SubmitFeedback", new object[] {
                        name,
                        email,
                        subject,
                        text,
                        feedbackType}, this.SubmitFeedbackOperationCompleted, userState);
        }
        
        private void OnSubmitFeedbackOperationCompleted(object arg) {
            if ((this.SubmitFeedbackCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SubmitFeedbackCompleted(this, new SubmitFeedbackCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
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

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.quarotra.com/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.quarotra.com/", IsNullable=false)]
    public class QuaroTraHeaders : System.Web.Services.Protocols.SoapHeader {
        
        private System.Guid guidField;
        
        public System.Guid guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.product-site.example/")]
    public enum FeedbackType {
        
        /// <remarks/>
        Bug,
        
        /// <remarks/>
        FeatureRequest,
        
        /// <remarks/>
        GeneralFeedback,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void GetPluginList2CompletedEventHandler(object sender, GetPluginList2CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void GetPluginListCompletedEventHandler(object sender, GetPluginListCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void SubmitErrorCompletedEventHandler(object sender, SubmitErrorCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SubmitErrorCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SubmitErrorCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetPluginListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetPluginListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Data.DataSet Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Data.DataSet)(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetPluginList2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetPluginList2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Data.DataSet Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Data.DataSet)(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void SubmitFeedbackCompletedEventHandler(object sender, SubmitFeedbackCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SubmitFeedbackCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SubmitFeedbackCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
}
