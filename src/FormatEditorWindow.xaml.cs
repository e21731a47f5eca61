using System.Windows;

namespace Telranor.Forms
{
	/// <summary>
	/// Edits an EditBox's format as plain text. Text holds the edited format once the dialog
	/// returns true, and the original one otherwise.
	/// </summary>
	public partial class FormatEditorWindow : Window
	{
		public string Text { get; set; }

		public FormatEditorWindow(string format)
		{
			InitializeComponent();
			Text = format;
			_formatTextBox.Text = format;
		}

		private void _okButton_Click(object sender, RoutedEventArgs e)
		{
			Text = _formatTextBox.Text;
			DialogResult = true;
		}
	}
}
