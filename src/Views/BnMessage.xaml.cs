/*
 * Code-behind for a user control whose content comes from XAML.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace SolmeRen.Views
{
    public partial class BnMessage : UserControl
    {
        public BnMessage()
        {
            // Loads the XAML-defined content. Named elements are usable only after this call.
            InitializeComponent();
        }
    }
}
