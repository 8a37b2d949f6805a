using System.Windows;

namespace GALDANIA.Dialogs
{
    /// <summary>
    /// Tells that a CV1 Pro update failed. OK returns true, which sends the wizard back to the
    /// waiting page; closing the window returns false.
    /// </summary>
    public partial class CV1_Fail : Window
    {
        public CV1_Fail()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
