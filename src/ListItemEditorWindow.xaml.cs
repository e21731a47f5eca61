/*
 * Edits a list of items passed in as one backtick-joined string, in which every three consecutive
 * fields form one item: its text, visibility expression and selected expression. The constructor
 * parses that string into Item objects kept in an observable collection, which the list view binds
 * to through DataContext. The handlers then add, edit, delete, reorder and sort those objects in
 * place. The three text boxes write straight onto every selected item as the user types. Save
 * joins the fields back in the same triple order into CombinedItems and sets DialogResult to true,
 * while Cancel leaves CombinedItems untouched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telranor.Forms
{
    /// <summary>
    /// Interaction logic for ListItemEditorWindow.xaml
    /// </summary>
    public partial class ListItemEditorWindow : Window
    {
        #region Properties

        /// <summary>
        /// Result of the dialog; only the Save handler writes it.
        /// </summary>
        public string CombinedItems { get; set; }
        /// <summary>
        /// The same collection instance is kept for the window's whole life and only its contents
        /// change, so the XAML binding to Items stays attached.
        /// </summary>
        public ObservableCollection<Item> Items { get { return _items; } }
        private ObservableCollection<Item> _items = new ObservableCollection<Item>();

        #endregion

        #region Constructors

        public ListItemEditorWindow(string combinedItems)
        {
            // Pointing DataContext at the window itself is what lets the XAML bind to Items.
            DataContext = this;
            InitializeComponent();

            // The parsed list is read three entries at a time: entries 0, 1 and 2 become the first
            // item, entries 3, 4 and 5 the second, and so on.
            List<string> itemComponents = Conversion.StringToList(combinedItems, "`");
            for (int i = 0; i < itemComponents.Count; i += 3)
            {
                _items.Add(new Item
                {
                    Text = itemComponents[i],
                    VisibilityExpression = itemComponents[i + 1],
                    SelectedExpression = itemComponents[i + 2]
                });
            }
        }

        #endregion

        #region Event Handling

        private void _itemListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the primary selection fills the boxes. Setting their Text raises the
            // TextChanged handlers below, which copy these same values onto every item in
            // SelectedItems. When the selection is cleared, the boxes keep their previous text.
            Item selectedItem = _itemListView.SelectedItem as Item;
            if (selectedItem != null)
            {
                _itemTextTextBox.Text = selectedItem.Text;
                _itemVisibilityTextBox.Text = selectedItem.VisibilityExpression;
                _itemSelectedTextBox.Text = selectedItem.SelectedExpression;
            }
        }

        private void _addButton_Click(object sender, RoutedEventArgs e)
        {
            // The new item copies whatever the boxes currently show, so Add right after selecting
            // an item creates a duplicate of it.
            Item item = new Item
            {
                Text = _itemTextTextBox.Text,
                VisibilityExpression = _itemVisibilityTextBox.Text,
                SelectedExpression = _itemSelectedTextBox.Text
            };
            _items.Add(item);
            // Selecting the new item makes later typing in the boxes go to it.
            _itemListView.SelectedItem = item;
        }

        private void _itemTextTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // update currently selected items' text
            foreach (Item item in _itemListView.SelectedItems)
            {
                // Runs on every keystroke, so the edit applies at once to all selected items.
                item.Text = _itemTextTextBox.Text;
            }
        }

        private void _itemVisibilityTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // update currently selected items' visibility
            foreach (Item item in _itemListView.SelectedItems)
            {
                item.VisibilityExpression = _itemVisibilityTextBox.Text;
            }
        }

        private void _itemSelectedTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // update currently selected items' default selected state
            foreach (Item item in _itemListView.SelectedItems)
            {
                item.SelectedExpression = _itemSelectedTextBox.Text;
            }
        }

        private void _updateButton_Click(object sender, RoutedEventArgs e)
        {
            // Applies all three boxes together to every selected item, for the case where the
            // boxes were filled without a TextChanged write to the current selection.
            foreach (Item item in _itemListView.SelectedItems)
            {
                item.Text = _itemTextTextBox.Text;
                item.VisibilityExpression = _itemVisibilityTextBox.Text;
                item.SelectedExpression = _itemSelectedTextBox.Text;
            }
        }

        private void _deleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied into a separate list first, because removing items from
            // _items also changes SelectedItems, and enumerating SelectedItems directly while
            // removing would fail.
            foreach (Item item in GetSelectedItems())
            {
                _items.Remove(item);
            }
        }

        /// <summary>
        /// Returns the selected items in list order rather than click order, and stamps each with
        /// its current position in Index; both move handlers depend on that ordering and on those
        /// indexes.
        /// </summary>
        private List<Item> GetSelectedItems()
        {
            List<Item> selectedItems = new List<Item>();
            for (int i = 0; i < _items.Count; i++)
            {
                Item item = _items[i];
                if (_itemListView.SelectedItems.Contains(item))
                {
                    item.Index = i;
                    selectedItems.Add(item);
                }
            }
            return selectedItems;
        }

        /// <summary>
        /// Moves the selected items top to bottom. For example, with [A,B,C] and B and C selected
        /// (indexes 1 and 2), B moves to 0 giving [B,A,C], then C moves from 2 to 1 giving [B,C,A].
        /// The stored indexes stay correct because each move only shifts the item just above. If
        /// the first selected item is already at index 0, break stops all moves so the block keeps
        /// its shape.
        /// </summary>
        private void _moveUpButton_Click(object sender, RoutedEventArgs e)
        {
            List<Item> selectedItems = GetSelectedItems();
            for (int i = 0; i < selectedItems.Count; i++)
            {
                Item item = selectedItems[i];
                if (item.Index <= 0)
                    break;
                _items.Move(item.Index, item.Index - 1);
                _itemListView.ScrollIntoView(item);
            }
        }

        /// <summary>
        /// Mirrors the move-up handler: it walks the selection bottom to top and stops entirely
        /// once the lowest selected item is already last.
        /// </summary>
        private void _moveDownButton_Click(object sender, RoutedEventArgs e)
        {
            List<Item> selectedItems = GetSelectedItems();
            for (int i = selectedItems.Count - 1; i >= 0; i--)
            {
                Item item = selectedItems[i];
                if (item.Index >= _items.Count - 1)
                    break;
                _items.Move(item.Index, item.Index + 1);
                _itemListView.ScrollIntoView(item);
            }
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void _saveButton_Click(object sender, RoutedEventArgs e)
        {
            // Flattens the items in the same text, visibility, selected order that the constructor
            // reads.
            List<string> itemComponents = new List<string>();
            foreach (Item item in _items)
            {
                itemComponents.Add(item.Text);
                itemComponents.Add(item.VisibilityExpression);
                itemComponents.Add(item.SelectedExpression);
            }
            CombinedItems = Conversion.ListToString(itemComponents, "`");
            DialogResult = true;
            Close();
        }

        private void _alphabetizeButton_Click(object sender, RoutedEventArgs e)
        {
            // ToList takes a snapshot before Clear, because the query is lazy over _items itself.
            // OrderBy uses the default string comparison and keeps the existing order for equal
            // texts.
            List<Item> sortedItems =
                _items
                    .OrderBy(item => item.Text)
                    .ToList();

            // The collection is emptied and refilled rather than replaced, so the bound instance
            // stays the same.
            _items.Clear();
            foreach (Item item in sortedItems)
            {
                _items.Add(item);
            }
        }

        #endregion

        #region Item Class

        /// <summary>
        /// Raises PropertyChanged from each text setter so the list view shows text-box edits
        /// immediately.
        /// </summary>
        public class Item : System.ComponentModel.INotifyPropertyChanged
        {
            #region Properties

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            private string _text;

            public string Text
            {
                get
                {
                    return _text;
                }
                set
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }

            private string _visibilityExpression;

            public string VisibilityExpression
            {
                get
                {
                    return _visibilityExpression;
                }
                set
                {
                    _visibilityExpression = value;
                    NotifyPropertyChanged("VisibilityExpression");
                }
            }

            private string _selectedExpression;

            public string SelectedExpression
            {
                get
                {
                    return _selectedExpression;
                }
                set
                {
                    _selectedExpression = value;
                    NotifyPropertyChanged("SelectedExpression");
                }
            }

            /// <summary>
            /// Scratch position written by GetSelectedItems and read only by the move handlers; it
            /// is valid only until the collection next changes, and it raises no change
            /// notification.
            /// </summary>
            public int Index { get; set; }

            #endregion

            #region Member Methods

            private void NotifyPropertyChanged(string propertyName)
            {
                // PropertyChanged is null when nothing is bound.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion
        }

        #endregion
    }
}
