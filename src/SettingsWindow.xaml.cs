/*
 * Shows the EnableUpdates setting in a check box, reloading it from the shared Settings store when
 * the window is built. The value is written back and saved only when Save is clicked; Cancel just
 * closes without touching the store.
 */
using System.Windows;

namespace Telranor.Forms
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            LoadSettings();
        }

        private void LoadSettings()
        {
            Settings.Load();
            _enableUpdatesCheckBox.IsChecked = Settings.EnableUpdates;
        }

        private void SaveSettings()
        {
            // IsChecked.Value requires the check box to hold true or false, not the indeterminate
            // null state.
            Settings.EnableUpdates = _enableUpdatesCheckBox.IsChecked.Value;
            Settings.Save();
        }

        private void _saveButton_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
            Close();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
