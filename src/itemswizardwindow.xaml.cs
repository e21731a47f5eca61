/*
 * Edits an ordered list of strings plus a label in a dialog. The constructor wraps each input
 * string in an Item inside the observable Items collection and makes the window its own
 * DataContext. List box selection, the text box and the buttons then rename, add, delete, reorder
 * and sort those Item objects in place. Save copies the label and every item's text, in current
 * order, into LabelText and ItemList and closes with DialogResult true. Cancel closes with false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Telranor.Forms
{
    public partial class ItemsWizardWindow : Window
    {
        /// <summary>
        /// Only Text raises PropertyChanged, so displays of an item refresh as it is renamed. Index
        /// is not notified and only holds the position last stamped by GetSelectedItems.
        /// </summary>
        public class Item : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            private string _text;
            public string Text
            {
                get { return _text; }
                set
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }

            public int Index { get; set; }

            private void NotifyPropertyChanged(String propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public String LabelText;

        private ObservableCollection<Item> _items = new ObservableCollection<Item>();
        public ObservableCollection<Item> Items
        {
            get { return _items; }
        }

        private List<String> _itemList = new List<String>();
        public List<String> ItemList
        {
            get { return _itemList; }
        }

        /// <summary>
        /// DataContext is set before InitializeComponent so bindings created there already see this
        /// window as their source. A null list yields three placeholder items.
        /// </summary>
        public ItemsWizardWindow(List<String> items = null)
        {
            DataContext = this;
            InitializeComponent();
            
            if (items == null)
                items = new List<String> { "Item 1", "Item 2", "Item 3" };

            foreach(var i in items)
                _items.Add(new Item { Text = i });
        }

        private void _itemListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a single selection shows its text: setting the box renames every selected item.
            var selectedItem = _itemListBox.SelectedItem as Item;
            if (selectedItem != null && _itemListBox.SelectedItems.Count == 1)
            {
                _itemTextBox.Text = selectedItem.Text;
            }
        }

        private void _addButton_Click(object sender, RoutedEventArgs e)
        {
            var item = new Item { Text = _itemTextBox.Text };
            _items.Add(item);
            // Selecting the new item fires SelectionChanged, which copies its text back into the
            // text box.
            _itemListBox.SelectedItem = item;
        }

        /// <summary>
        /// Every keystroke writes the whole text box into each selected item, so with several
        /// selected they all end up with identical text.
        /// </summary>
        private void _itemTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var selectedItems = _itemListBox.SelectedItems;
            foreach(Item selectedItem in selectedItems)
            {
                selectedItem.Text = _itemTextBox.Text;
            }
        }

        private void _deleteButton_Click(object sender, RoutedEventArgs e)
        {
            // GetSelectedItems returns a separate list, so removing from _items does not disturb
            // this loop.
            foreach (var index in GetSelectedItems())
            {
                _items.Remove(index);
            }
        }

        /// <summary>
        /// Walks _items in order, so the result is sorted by position, and stamps each selected
        /// item's current index for the move handlers.
        /// </summary>
        private List<Item> GetSelectedItems()
        {
            var selectedItems = new List<Item>();
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                if(_itemListBox.SelectedItems.Contains(item))
                {
                    item.Index = i;
                    selectedItems.Add(item);
                }
            }
            return selectedItems;
        }
        
        /// <summary>
        /// Works top to bottom: with items at 1 and 2 selected, 1 moves to 0, then 2 moves to 1,
        /// keeping the block together. If the first selected item is already at 0, the break leaves
        /// every selected item in place.
        /// </summary>
        private void _moveUpButton_Click(object sender, RoutedEventArgs e)
        {
            var selectedItems = GetSelectedItems();
            for(var i = 0; i < selectedItems.Count; i++)
            {
                var item = selectedItems[i];
                if (item.Index <= 0)
                    break;
                _items.Move(item.Index, item.Index - 1);
            }
        }

        /// <summary>
        /// Mirrors the move-up logic from the bottom, so a selection touching the last position
        /// does not move at all.
        /// </summary>
        private void _moveDownButton_Click(object sender, RoutedEventArgs e)
        {
            var selectedItems = GetSelectedItems();
            for (var i = selectedItems.Count - 1; i >= 0; i--)
            {
                var item = selectedItems[i];
                if (item.Index >= _items.Count - 1)
                    break;
                _items.Move(item.Index, item.Index + 1);
            }
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void _saveButton_Click(object sender, RoutedEventArgs e)
        {
            LabelText = _labelTextBox.Text;

            // ItemList is appended to, never cleared, so saving twice on one window would repeat
            // entries.
            foreach (Item item in Items)
            {
                _itemList.Add(item.Text);
            }

            DialogResult = true;
            Close();
        }

        private void _alphabetizeButton_Click(object sender, RoutedEventArgs e)
        {
            // ToList takes a snapshot before Clear, because the lazy OrderBy would otherwise read
            // the already-emptied collection.
            var sortedItems = Items.OrderBy(item => item.Text).ToList();
            Items.Clear();
            foreach (var sortedItem in sortedItems)
                Items.Add(sortedItem);
        }
    }
}
