using System.Windows.Controls;

namespace SolmeRen.Views
{
    /// <summary>
    /// Interaction logic for Comfirm.xaml
    /// </summary>
    public partial class Comfirm : UserControl
    {
        public Comfirm()
        {
            // Loads the markup; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
