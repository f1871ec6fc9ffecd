// Stand-in for the Syncfusion TabControlAdv / TabPageAdv: a Windows Forms tab control and its pages
// with the designer properties the plug-ins set (image, image size, close button, themes).
// SelectedIndexChanged is raised for every change of the selection, shown or not.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class TabControlAdv : TabControl, ISupportInitialize
    {
        public BorderStyle BorderStyle { get; set; }

        /// <summary>The selected page; a change raises SelectedIndexChanged also before the control is shown.</summary>
        public new int SelectedIndex
        {
            get { return base.SelectedIndex; }
            set
            {
                int old = base.SelectedIndex;
                base.SelectedIndex = value;
                if (!IsHandleCreated && old != base.SelectedIndex)
                    OnSelectedIndexChanged(EventArgs.Empty);
            }
        }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class TabPageAdv : TabPage
    {
        public Image Image { get; set; }
        public Size ImageSize { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool ThemesEnabled { get; set; }
    }
}
