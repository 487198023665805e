namespace Chipmunk.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.product-site.example")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Web
        {
            get
            {
                return ((string)(this["Web"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("/support/")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string OnlineSupport
        {
            get
            {
                return ((string)(this["OnlineSupport"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("/updates/")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Updates
        {
            get
            {
                return ((string)(this["Updates"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("sample.xml")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string CommandTree
        {
            get
            {
                return ((string)(this["CommandTree"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("/forums/")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Forums
        {
            get
            {
                return ((string)(this["Forums"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.product-site.example/support/webservice/chipmunk.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string WebService {
            get {
                return ((string)(this["WebService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visualize\\xml.xsl")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string XmlXsl {
            get {
                return ((string)(this["XmlXsl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visualize\\tree-view.xsl")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string HtmlXsl {
            get {
                return ((string)(this["HtmlXsl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.lua.org/manual/5.0/")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string LuaOneline {
            get {
                return ((string)(this["LuaOneline"]));
            }
        }
    }
}
