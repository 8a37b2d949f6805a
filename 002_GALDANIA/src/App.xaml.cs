using System;
using System.Windows;

namespace GALDANIA
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UpdateLanguage();
            new MainWindow().Show();
        }

        /// <summary>
        /// Swaps the language dictionary, the only one merged into the application's resources,
        /// for that of the saved setting. As in MainWindow, a setting other than Chinese or
        /// English gets Japanese. DynamicResource texts follow at once.
        /// </summary>
        public static void UpdateLanguage()
        {
            string language = GALDANIA.Properties.Settings.Default.language;
            string name;
            if (language == "Chinese")
            {
                name = "zh";
            }
            else if (language == "English")
            {
                name = "en";
            }
            else
            {
                name = "ja";
            }
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("pack://application:,,,/src/Lang/" + name + ".xaml");
            Current.Resources.MergedDictionaries.Clear();
            Current.Resources.MergedDictionaries.Add(dictionary);
        }
    }
}
