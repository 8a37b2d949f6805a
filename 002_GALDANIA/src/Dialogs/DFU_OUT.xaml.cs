using System.Windows;

namespace GALDANIA.Dialogs
{
    /// <summary>
    /// Asks to unplug the updated device before the next step. OK returns true.
    /// </summary>
    public partial class DFU_OUT : Window
    {
        public DFU_OUT()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
