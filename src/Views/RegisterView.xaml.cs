using System.Windows.Controls;

namespace SolmeRen.Views
{
    /// <summary>
    /// Interaction logic for RegisterView.xaml
    /// </summary>
    public partial class RegisterView : UserControl
    {
        public RegisterView()
        {
            // Loads the markup; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
