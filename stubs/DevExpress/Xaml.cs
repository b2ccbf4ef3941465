// Stand-in for the DevExpress WPF controls that the program's XAML names: plain WPF panels and controls. See README.md.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]

namespace DevExpress.Xpf.Core
{
    public class DXImage : Image
    {
    }
}

namespace DevExpress.Xpf.Layout.Core
{
    public class LayoutGroup : StackPanel
    {
    }

    public class LayoutControl : StackPanel
    {
    }

    /// <summary>A labelled content control: the label is its header.</summary>
    public class LayoutControlItem : HeaderedContentControl
    {
        public object Label
        {
            get { return Header; }
            set { Header = value; }
        }

        public Dock LabelPosition { get; set; }

        public Thickness LabelMargin { get; set; }
    }
}
