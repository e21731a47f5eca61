/*
 * A dialog for editing a form name: the caller sets FormName before showing it, the load handler
 * puts that value into the text box, and both buttons copy the text back into FormName before
 * closing, with DialogResult telling which button was pressed.
 */
namespace Telranor.Forms
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for FormPropertiesWindow.xaml
    /// </summary>
    public partial class FormPropertiesWindow : Window
    {
        #region Public Properties

        public string FormName { get; set; }

        #endregion

        public FormPropertiesWindow()
        {
            InitializeComponent();

            // Filling the box on Loaded rather than here lets FormName be set after construction.
            this.Loaded += new RoutedEventHandler(FormPropertiesWindow_Loaded);
        }

        void FormPropertiesWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _formNameTextBox.Focus();
            _formNameTextBox.Text = this.FormName;
            // Selecting after the text is assigned means typing replaces the whole name.
            _formNameTextBox.SelectAll();
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = true;
            this.CloseWindow();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
            this.CloseWindow();
        }

        private void CloseWindow()
        {
            // Runs for Cancel too, so FormName holds the edited text either way and callers must
            // check DialogResult.
            this.FormName = _formNameTextBox.Text;
            this.Close();
        }
    }
}
