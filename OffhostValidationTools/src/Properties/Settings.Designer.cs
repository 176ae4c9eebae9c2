namespace OffhostValidationTools.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsVisibleOnePage {
            get {
                return ((bool)(this["IsVisibleOnePage"]));
            }
            set {
                this["IsVisibleOnePage"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the XLT file.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("report.xslt")]
        public string XltFileName {
            get {
                return ((string)(this["XltFileName"]));
            }
            set {
                this["XltFileName"] = value;
            }
        }
        
        public Settings() {
            this.SettingsSaving += new global::System.Configuration.SettingsSavingEventHandler(this.SettingsSavingEventHandler);
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
