/*
 * Lets the user pick one page by its 1-based number and returns its zero-based position in
 * PageToDeleteIndex. The caller must set PageCount before the window loads, because the combo box
 * is filled in the Loaded handler.
 */
using System.Windows;

namespace Telranor.Forms
{
    /// <summary>
    /// Interaction logic for SelectPageToDeleteWindow.xaml
    /// </summary>
    public partial class SelectPageToDeleteWindow : Window
    {
        #region Properties

        public int PageToDeleteIndex { get; set; }
        public int PageCount { get; set; }

        #endregion

        #region Constructors

        public SelectPageToDeleteWindow()
        {
            InitializeComponent();
            Loaded += SelectPageToDeleteWindow_Loaded;
        }

        #endregion

        #region Event handling

        private void SelectPageToDeleteWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The entries are 1-based labels in order, so SelectedIndex equals the zero-based page
            // index. For example, with PageCount 3 the box shows 1, 2 and 3 and preselects index
            // 2, the last page. With PageCount 0 the box is empty and SelectedIndex becomes -1.
            for (int i = 1; i <= PageCount; i++)
            {
                _pageNumbersComboBox.Items.Add(i.ToString());
            }
            _pageNumbersComboBox.SelectedIndex = PageCount - 1;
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
            // This is written on both OK and Cancel, so callers must check DialogResult before
            // using it.
            PageToDeleteIndex = _pageNumbersComboBox.SelectedIndex;
            Close();
        }

        #endregion
    }
}
