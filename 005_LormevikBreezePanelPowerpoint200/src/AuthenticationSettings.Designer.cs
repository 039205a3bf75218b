namespace Lormevik.BreezePanel.Powerpoint2007 {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    public sealed partial class AuthenticationSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static AuthenticationSettings defaultInstance = ((AuthenticationSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new AuthenticationSettings())));
        
        public static AuthenticationSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BreezeAuthUser {
            get {
                return ((string)(this["BreezeAuthUser"]));
            }
            set {
                this["BreezeAuthUser"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BreezeAuthPass {
            get {
                return ((string)(this["BreezeAuthPass"]));
            }
            set {
                this["BreezeAuthPass"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BreezeAuthServer {
            get {
                return ((string)(this["BreezeAuthServer"]));
            }
            set {
                this["BreezeAuthServer"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BreezeAuthIsNtlm {
            get {
                return ((string)(this["BreezeAuthIsNtlm"]));
            }
            set {
                this["BreezeAuthIsNtlm"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BreezeTrustedProviderName {
            get {
                return ((string)(this["BreezeTrustedProviderName"]));
            }
            set {
                this["BreezeTrustedProviderName"] = value;
            }
        }
    }
}
