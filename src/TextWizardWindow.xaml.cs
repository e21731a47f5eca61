/*
 * Prompts for one line of text, offering a default chosen by the container type: "Item" for check
 * boxes and radio buttons, "Date/Time:" for date-time pickers, and "Label:" for anything else. The
 * default is held in Text and copied into the box when the window loads. On close, the box's
 * content is written back to Text whether OK or Cancel was pressed, so callers tell the two apart
 * by DialogResult.
 */
using System.Windows;

namespace Telranor.Forms
{
    /// <summary>
    /// Interaction logic for TextWizardWindow.xaml
    /// </summary>
    public partial class TextWizardWindow : Window
    {
        public enum Type
        {
            Label,
            Item
        }

        #region Properties

        public string Text { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// A caller may overwrite Text after construction and before showing the window, because
        /// the text box is filled only on Loaded.
        /// </summary>
        public TextWizardWindow(ContainerControl.Types type)
        {
            InitializeComponent();
            Loaded += TextPromptWindow_Loaded;

            switch (type)
            {
                case ContainerControl.Types.CheckBox:
                case ContainerControl.Types.RadioButton:
                    Text = "Item";
                    Title = "Item Text";
                    _promptTextBox.Text = "Enter item text:";
                    break;
                case ContainerControl.Types.DateTimePicker:
                    Text = "Date/Time:";
                    Title = "Label Text";
                    _promptTextBox.Text = "Enter label text:";
                    break;
                default:
                    Text = "Label:";
                    Title = "Label Text";
                    _promptTextBox.Text = "Enter label text:";
                    break;
            }
        }

        #endregion

        #region Event Handling

        void TextPromptWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _textTextBox.Text = Text;
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            CloseWindow();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            CloseWindow();
        }

        private void CloseWindow()
        {
            // This runs on Cancel too, so Text reflects the box's contents even when DialogResult
            // is false.
            Text = _textTextBox.Text;
            Close();
        }

        #endregion
    }
}
