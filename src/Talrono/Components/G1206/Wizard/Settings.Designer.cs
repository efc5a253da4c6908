using System.Configuration;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Talrono.Components.G1206.Wizard
{
    [
        global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(),
        global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.6.0.0")
    ]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        public Settings()
        {
        }

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [
            global::System.Configuration.UserScopedSettingAttribute(),
            global::System.Diagnostics.DebuggerNonUserCodeAttribute(),
            global::System.Configuration.DefaultSettingValueAttribute("-1, -1")
        ]
        public Point DefaultWindowFormLocation
        {
            get
            {
                return ((global::System.Drawing.Point)(this["DefaultWindowFormLocation"]));
            }
            set
            {
                this["DefaultWindowFormLocation"] = value;
            }
        }

        [
            global::System.Configuration.UserScopedSettingAttribute(),
            global::System.Diagnostics.DebuggerNonUserCodeAttribute(),
            global::System.Configuration.DefaultSettingValueAttribute("Normal")
        ]
        public System.Windows.Forms.FormWindowState DefaultWindowFormState
        {
            get
            {
                return ((global::System.Windows.Forms.FormWindowState)(this["DefaultWindowFormState"]));
            }
            set
            {
                this["DefaultWindowFormState"] = value;
            }
        }

        [
            global::System.Configuration.UserScopedSettingAttribute(),
            global::System.Diagnostics.DebuggerNonUserCodeAttribute()
        ]
        public Size DefaultWindowFormClientSize
        {
            get
            {
                return ((global::System.Drawing.Size)(this["DefaultWindowFormClientSize"]));
            }
            set
            {
                this["DefaultWindowFormClientSize"] = value;
            }
        }
    }
}
