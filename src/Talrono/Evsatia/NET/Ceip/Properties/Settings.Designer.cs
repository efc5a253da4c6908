namespace Talrono.Evsatia.NET.Ceip.Properties {
    [global::System.Configuration.SettingsProviderAttribute(typeof(global::Talrono.Evsatia.NET.Configuration.ProductSettingsProvider))]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.2.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        static Settings() {
            global::Talrono.Evsatia.NET.Configuration.ProductSettingsProvider.Use();
        }

        public static Settings GetInstance() {
            return defaultInstance;
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CallUpgrade {
            get {
                return ((bool)(this["CallUpgrade"]));
            }
            set {
                this["CallUpgrade"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OptInDecisionMade {
            get {
                return ((bool)(this["OptInDecisionMade"]));
            }
            set {
                this["OptInDecisionMade"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OptedIn {
            get {
                return ((bool)(this["OptedIn"]));
            }
            set {
                this["OptedIn"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int OptInSuggestRunCounter {
            get {
                return ((int)(this["OptInSuggestRunCounter"]));
            }
            set {
                this["OptInSuggestRunCounter"] = value;
            }
        }
    }
}
