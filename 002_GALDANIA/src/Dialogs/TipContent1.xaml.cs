using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace GALDANIA.Dialogs
{
    /// <summary>
    /// Recovery guide after a failed update: the guide picture at gifPath and the text for the
    /// device. Super mode names the device by device (1 headset, 2 base station, else
    /// controller), normal mode by setup (0 headset, 1 base station, else controller), as
    /// MainWindow picks the picture.
    /// </summary>
    public partial class TipContent1 : Window
    {
        public TipContent1(string gifPath, int setup, int device, bool superMode)
        {
            InitializeComponent();
            Guide.Source = new BitmapImage(new Uri(gifPath));
            bool headset = superMode ? device == 1 : setup == 0;
            bool baseStation = superMode ? device == 2 : setup == 1;
            if (headset)
            {
                Tip.SetResourceReference(TextBlock.TextProperty, "RecoverHmd");
            }
            else if (baseStation)
            {
                Tip.SetResourceReference(TextBlock.TextProperty, "RecoverBase");
            }
            else
            {
                Tip.SetResourceReference(TextBlock.TextProperty, "RecoverController");
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
