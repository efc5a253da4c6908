/*
 * A double-buffered Panel that applies its designer resources when constructed and hands each
 * newly assigned site to ComponentSiteHelper.ApplySite.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Talrono.Components.G1206.Wizard
{
    public class MasterPanel : Panel
    {
        private System.ComponentModel.IContainer components;

        public MasterPanel()
        {
            InitializeComponent();
            DoubleBuffered = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Talrono.Components.G1206.Wizard.MasterPanel));
            this.SuspendLayout();
            // 
            // MasterPanel
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Font = null;
            this.ResumeLayout(false);

        }

        public override ISite Site
        {
            get { return base.Site; }
            set
            {
                // The base site is stored first, so Site already returns the new value while
                // ApplySite runs.
                base.Site = value;
                ComponentSiteHelper.ApplySite(value);
            }
        }
    }
}
