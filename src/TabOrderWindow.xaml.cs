/*
 * Lets the user choose which form containers take part in tab navigation and in what order. The
 * containers are split into two bound collections: those with a positive TabOrder, in ascending
 * order, and all the rest. Add and remove move the selected containers between the two lists, move
 * up and down reorder the tab list, and auto-arrange sorts it by position on the form while
 * keeping radio-button groups together. Nothing is written to the containers until Save, which
 * numbers the tab list from 1 and sets every other container's TabOrder to 0.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Telranor.Forms
{
    /// <summary>
    /// Interaction logic for TabOrderWindow.xaml
    /// </summary>
    public partial class TabOrderWindow : Window
    {
        #region Properties

        /// <summary>
        /// Bound from XAML through DataContext = this.
        /// </summary>
        public ObservableCollection<ContainerControl> TabContainers { get { return _tabContainers; } }

        /// <summary>
        /// Pairs a container with its position in _tabContainers at the moment the selection was
        /// read, for use by the move handlers.
        /// </summary>
        private class IndexedContainer
        {
            public ContainerControl Container { get; set; }
            public int ListIndex { get; set; }
        }

        public ObservableCollection<ContainerControl> NoTabContainers { get { return _noTabContainers; } }

        private ObservableCollection<ContainerControl> _tabContainers = new ObservableCollection<ContainerControl>();
        private ObservableCollection<ContainerControl> _noTabContainers = new ObservableCollection<ContainerControl>();

        #endregion

        #region Constructors

        public TabOrderWindow(IEnumerable<ContainerControl> containers)
        {
            DataContext = this;
            InitializeComponent();

            AssignContainersToListControls(containers);
        }

        #endregion

        #region Initialization

        private void AssignContainersToListControls(IEnumerable<ContainerControl> containers)
        {
            // Sorting first makes the tab list start in the existing tab order. For example,
            // TabOrders 3, 0 and 1 give a tab list of [1, 3] and a no-tab list of [0]. Equal
            // values keep their input order.
            containers = containers.OrderBy(i => i.TabOrder).ToList();
            foreach (ContainerControl container in containers)
            {
                // A zero or negative TabOrder counts as not in the tab order.
                if (container.TabOrder > 0)
                    _tabContainers.Add(container);
                else
                    _noTabContainers.Add(container);
            }
        }

        #endregion

        #region Event Handling

        private void _saveButton_Click(object sender, RoutedEventArgs e)
        {
            SetNewTabOrder();
            Close();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void _removeButton_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied first, because moving containers changes the source list
            // box's SelectedItems.
            List<ContainerControl> selectedContainers = GetSelectedTabContainers();
            // Only the containers just moved end up selected in the other list, so the user can
            // move them back in one step.
            _noTabContainersListBox.SelectedItems.Clear();
            foreach (ContainerControl container in selectedContainers)
            {
                MoveFromTabToNoTabList(container);
                _noTabContainersListBox.SelectedItems.Add(container);
            }
        }

        private void _addButton_Click(object sender, RoutedEventArgs e)
        {
            List<ContainerControl> selectedNoTabContainers = GetSelectedNoTabContainers();
            _tabContainersListBox.SelectedItems.Clear();
            foreach (ContainerControl listItem in selectedNoTabContainers)
            {
                MoveFromNoTabToTabList(listItem);
                _tabContainersListBox.SelectedItems.Add(listItem);
            }
        }

        private List<ContainerControl> GetSelectedTabContainers()
        {
            List<ContainerControl> selectedContainers = new List<ContainerControl>();
            foreach (ContainerControl listItem in _tabContainersListBox.SelectedItems)
            {
                selectedContainers.Add(listItem);
            }
            return selectedContainers;
        }

        private List<ContainerControl> GetSelectedNoTabContainers()
        {
            List<ContainerControl> selectedNoTabContainers = new List<ContainerControl>();
            foreach (ContainerControl container in _noTabContainersListBox.SelectedItems)
            {
                selectedNoTabContainers.Add(container);
            }
            return selectedNoTabContainers;
        }

        private void MoveFromTabToNoTabList(ContainerControl container)
        {
            if (container == null)
                return;
            // Remove then Add appends the container at the end of the other list.
            _tabContainers.Remove(container);
            _noTabContainers.Add(container);
        }

        private void MoveFromNoTabToTabList(ContainerControl container)
        {
            if (container == null)
                return;
            _noTabContainers.Remove(container);
            // Newly added containers always go to the end of the tab order.
            _tabContainers.Add(container);
        }

        private void _moveUpButton_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the list editor: it walks top to bottom and stops everything if the
            // topmost selected container is already first, so the selected block keeps its shape.
            List<IndexedContainer> indexedSelectedContainers = GetSelectedTabContainersWithIndexes();
            for (int i = 0; i < indexedSelectedContainers.Count; i++)
            {
                IndexedContainer indexedContainer = indexedSelectedContainers[i];
                if (indexedContainer.ListIndex <= 0)
                    break;
                _tabContainers.Move(indexedContainer.ListIndex, indexedContainer.ListIndex - 1);
            }
        }

        private void _moveDownButton_Click(object sender, RoutedEventArgs e)
        {
            List<IndexedContainer> indexedSelectedContainers = GetSelectedTabContainersWithIndexes();
            for (int i = indexedSelectedContainers.Count - 1; i >= 0; i--)
            {
                IndexedContainer indexedContainer = indexedSelectedContainers[i];
                // Walks bottom to top and stops everything if the lowest selected container is
                // already last.
                if (indexedContainer.ListIndex >= _tabContainers.Count - 1)
                    break;
                _tabContainers.Move(indexedContainer.ListIndex, indexedContainer.ListIndex + 1);
            }
        }

        /// <summary>
        /// Results come back in list order with indexes valid at the time of the call; the move
        /// handlers rely on that order.
        /// </summary>
        private List<IndexedContainer> GetSelectedTabContainersWithIndexes()
        {
            List<IndexedContainer> selectedContainers = new List<IndexedContainer>();
            for (int i = 0; i < _tabContainers.Count; i++)
            {
                ContainerControl container = _tabContainers[i];
                if (_tabContainersListBox.SelectedItems.Contains(container))
                {
                    IndexedContainer indexedListItem = new IndexedContainer();
                    indexedListItem.Container = container;
                    indexedListItem.ListIndex = i;
                    selectedContainers.Add(indexedListItem);
                }
            }
            return selectedContainers;
        }
        
        /// <summary>
        /// Renumbers from 1 with no gaps: a tab list [X,Y,Z] becomes X=1, Y=2, Z=3, whatever their
        /// previous values were.
        /// </summary>
        private void SetNewTabOrder()
        {
            for (int i = 0; i < _tabContainers.Count; i++)
            {
                _tabContainers[i].TabOrder = i + 1;
            }
            for (int i = 0; i < _noTabContainers.Count; i++)
            {
                _noTabContainers[i].TabOrder = 0;
            }
        }

        private void _autoArrangeButton_Click(object sender, RoutedEventArgs e)
        {
            AutoOrderTabs();
        }

        private void AutoOrderTabs()
        {
            // Reading order, meaning rows top to bottom and left to right within a row. The
            // snapshot is taken before Clear because the query reads _tabContainers.
            List<ContainerControl> tabContainers =
                _tabContainers
                    .OrderBy(container => container.Top)
                    .ThenBy(container => container.Left)
                    .ToList();

            _tabContainers.Clear();
            foreach (ContainerControl container in tabContainers)
            {
                // When the first radio button of a group is reached, the whole group is inserted
                // there in position order. Later members are already present, so the repeated call
                // adds nothing. For example, R1 at Top 10, a text box at Top 20 and R2 at Top 30
                // in the same group give [R1, R2, text box].
                if (container.Type == ContainerControl.Types.RadioButton)
                {
                    AutoOrderRadioGroupTabs(container.GroupName, tabContainers);
                }
                else if (!_tabContainers.Contains(container))
                {
                    _tabContainers.Add(container);
                }
            }
        }

        private void AutoOrderRadioGroupTabs(string groupName, List<ContainerControl> containers)
        {
            foreach (ContainerControl container in containers)
            {
                // Only containers from the sorted tab-list snapshot are considered, so radio
                // buttons in the no-tab list stay out.
                if (container.Type == ContainerControl.Types.RadioButton && container.GroupName == groupName && !_tabContainers.Contains(container))
                {
                    _tabContainers.Add(container);
                }
            }
        }

        #endregion
    }
}
