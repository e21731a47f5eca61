/*
 * Implements a WPF design surface that stacks pages vertically on one canvas, lets the user place,
 * select, drag, resize, align, copy and paste form containers on them, and gets and sets the
 * form's metadata for saving and loading. Each page sits in a slot of its height plus
 * PAGE_SPACING, and a container belongs to whichever page holds its top-left point; page
 * insertion, deletion, snapping and save/load all depend on that rule. The mouse handlers run a
 * small state machine for rubber-band selection, container dragging and thumb resizing. Button
 * down sets the starting state, moves accumulate offsets, and button up turns those offsets into
 * undo commands. Selection has one primary container, used as the reference for alignment and
 * resizing, plus any number of secondary ones. Many edits are recorded in the shared undo manager,
 * batched per user action, and raise the dirty notification.
 */
using Telranor.Forms.Expressions;
using Telranor.Forms.Format;
using Telranor.Forms.Info;
using Telranor.Forms.Undo;
using NLog;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Documents;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Telranor.Forms
{
	public partial class FormControl : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Vertical gap between stacked pages, so each page occupies a slot of its own height plus
		/// this gap.
		/// </summary>
		private const int PAGE_SPACING = 5;

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged for the named property and does nothing when no handler is
		/// attached.
		/// </summary>
		private void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Height of the most recently added page; all page layout, snapping and shifting use it
		/// and the pitch below.
		/// </summary>
		private double _pageHeight;
		/// <summary>
		/// Distance from one page's top to the next: _pageHeight plus PAGE_SPACING, 1013 for the
		/// default 1008-high page.
		/// </summary>
		private double _pageHeightWithSpacing;

		private ContainerFactory _containerFactory;
		/// <summary>
		/// While non-null, AddContainer appends an InsertCommand for every container it adds, so a
		/// dropped group or a paste becomes one undo step; callers open it before adding and set it
		/// back to null afterwards.
		/// </summary>
		private BatchCommand _batchInsertCommand;
		/// <summary>
		/// DeleteContainer always appends to this batch, so a batch must exist before any deletion;
		/// DeletePage, DeleteAllContainers and DeleteSelectedContainers each create a fresh one.
		/// </summary>
		private BatchCommand _batchDeleteCommand;
		private bool _isDragSelectionRectangleVisible = false;

		/// <summary>
		/// The container in the PrimarySelected state, or null; the selection helpers keep this
		/// field in step with the containers' states.
		/// </summary>
		private ContainerControl _primarySelectedContainer;

		private bool _isDraggingContainer;
		/// <summary>
		/// Canvas position of the last left-button press; it is the anchor of the rubber band and
		/// the origin for the drag threshold.
		/// </summary>
		private Point _dragStartMousePosition;
		/// <summary>
		/// Vector from the primary container's top-left to the grab point, kept so the grabbed spot
		/// stays under the cursor while dragging.
		/// </summary>
		private Vector _dragMouseToContainerTopLeftOffset;
		/// <summary>
		/// Primary container's top-left after the last drag step, taken after snapping and
		/// clamping; the next mouse move measures its offset from here.
		/// </summary>
		private Point _previousPrimaryContainerTopLeft;

		private bool _isDraggingThumb;
		private Thumb _draggedThumb;
		/// <summary>
		/// Primary container's rectangle when a resize began; every resize step is computed afresh
		/// from it rather than from the previous step.
		/// </summary>
		private Rect _dragStartPrimaryContainerRect;

		private bool _isDraggingSelectionRectangle;

		/// <summary>
		/// Latches true once the cursor passes the system drag threshold and stays true until the
		/// button is released, so later small movements still move or resize.
		/// </summary>
		private bool _exceededMinimunDragDistance;

		/// <summary>
		/// Running totals of movement and resizing since the gesture began; when the gesture ends
		/// they become a single Move or Resize undo command.
		/// </summary>
		private Vector _undoMouseDragOffset;
		private Vector _undoKeyboardDragOffset;
		private Vector _undoResizeTopLeftOffset;
		private Vector _undoResizeBottomRightOffset;
		private bool _isKeyboardDragging;
		private bool _isKeyboardResizing;
		/// <summary>
		/// Line slope when a resize began; at the end it is compared with the current slope to tell
		/// the ResizeCommand whether the slope changed.
		/// </summary>
		private LineSlopes _undoInitialLineSlope;

		private Point _currentMousePosition;

		/// <summary>
		/// Grid cell size; it is also the paste offset and is applied to pages created later.
		/// </summary>
		private Size _gridSize;
		private bool _showGrid;
		private bool _snapToGrid;

		/// <summary>
		/// Applied to every container added later, and to existing ones through SetNavigationMode.
		/// </summary>
		private NavigationModes _navigationMode = NavigationModes.Disabled;

		/// <summary>
		/// Nullable so that the getters can create a value on the first request.
		/// </summary>
		private Guid? _templateGuid = null;
		private Guid? _dataGuid = null;
		private DateTime? _dateTimeCreated = null;
		private string _keyValueString;

		public event OnAddedPageHandler OnAddedPage;
		public event OnDeletedPageHandler OnDeletedPage;
		public event IsDirtyHandler OnFormIsDirty;
        
		public bool IsAnyDropDownOpened { get; set; }

        #region Fields: public

        /// <summary>
        /// Undo history shared by every recorded edit in this control: page inserts, batched
        /// deletes and inserts, moves and resizes.
        /// </summary>
        public Manager _undoManager = new Manager();

        public ExpressionService ExpressionService { get; } = new ExpressionService(null);

        #endregion Fields: public

        #region Fields: private

        private List<PageControl> _pages = new List<PageControl>();

        /// <summary>
        /// Snap steps in units; 1 means positions are only rounded, and larger values come from the
        /// grid size while snapping is on.
        /// </summary>
        private int _xSnapInterval = 1;
        private int _ySnapInterval = 1;

        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        private string _formName = Telranor.Forms.Info.Defaults.FORM_NAME;

        private int _templateRevision = Telranor.Forms.Info.Defaults.TEMPLATE_REVISION;

        private string _author = "";

        #endregion Fields: private

        public FormControl()
		{
			InitializeComponent();
			// Being its own DataContext lets bindings resolve against this control's properties,
			// such as IsDragSelectionRectangleVisible, which raises PropertyChanged.
			this.DataContext = this;
			_containerFactory = new ContainerFactory(this);

			// The rubber band gets the highest z-index so it draws over pages and containers.
			Panel.SetZIndex(_dragSelectionRectangle, int.MaxValue);

			// The right-click container picker exists only in design-time mode.
			if (Settings.Mode == ApplicationModes.DesignTime)
			{
				this.PreviewMouseRightButtonDown += new MouseButtonEventHandler(OnPreviewMouseRightButtonDown);
			}
		}

		/// <summary>
		/// Rebuilds the context menu on every right-click, with one item for each container whose
		/// bounds contain the pointer, including containers covered by others. With no container
		/// under the pointer the menu opens empty. The event is marked handled so the click goes no
		/// further.
		/// </summary>
		private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (this.ContextMenu == null)
			{
				this.ContextMenu = new ContextMenu();
			}
			this.ContextMenu.Items.Clear();
			foreach (ContainerControl container in this.Containers)
			{
				if (container.Contains(e.GetPosition(_canvas)))
				{
					AddContextMenuItem(container);
				}
			}

			if (this.ContextMenu != null)
			{
				this.ContextMenu.IsOpen = true;
			}
			e.Handled = true;
		}

		/// <summary>
		/// The item header is the field name followed by its values joined with "|", for example
		/// Gender (Male|Female), and the icon is a resource image chosen by container type.
		/// Clicking the item makes that container primary and fully deselects the previous primary.
		/// </summary>
		private void AddContextMenuItem(ContainerControl container)
		{
			MenuItem testMenuItem = new MenuItem()
			{
				Header = container.FieldName + " (" + container.FieldValues.ListToString("|") + ")",
				Icon = new System.Windows.Controls.Image()
				{
					Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/FormBuilder;component\\" + ContainerControl.TypeToFriendlyImage(container.Type))),
					Height = 24
				}
			};
			testMenuItem.Click += (object sender, RoutedEventArgs args) =>
			{
				this.PrimarySelectContainer(container, false);
			};
			this.ContextMenu?.Items.Add(testMenuItem);
		}

		/// <summary>
		/// On load the canvas gets a centred black drop shadow (depth 0, blur 20). In design-time
		/// mode it also accepts drops and receives the mouse handlers that drive selection,
		/// dragging and resizing.
		/// </summary>
		private void FormControl_Loaded(object sender, RoutedEventArgs e)
		{
			_canvas.Effect = new System.Windows.Media.Effects.DropShadowEffect
			{
				Color = System.Windows.Media.Colors.Black,
				Direction = 315,
				ShadowDepth = 0,
				Opacity = 1,
				BlurRadius = 20
			};

			if (Settings.Mode == ApplicationModes.DesignTime)
			{
				_canvas.AllowDrop = true;
				_canvas.Drop += new DragEventHandler(_canvas_Drop);
				_canvas.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(_canvas_PreviewMouseLeftButtonDown);
				_canvas.MouseMove += new MouseEventHandler(_canvas_MouseMove);
				_canvas.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(_canvas_PreviewMouseLeftButtonUp);
			}
		}

		/// <summary>
		/// Forwards the dirty state to OnFormIsDirty listeners; most edits here pass true, and
		/// container notifications pass their own value through.
		/// </summary>
		private void FormIsDirty(bool isDirty)
		{
			if (OnFormIsDirty != null)
			{
				OnFormIsDirty(isDirty);
			}
		}

		public List<PageControl> Pages
		{
			get { return _pages; }
		}

		/// <summary>
		/// Adds a page of the default 768 by 1008 size.
		/// </summary>
		public PageControl AddPage()
		{
			return AddPage(new Size(768, 1008));
		}

		/// <summary>
		/// Creates a page with the current grid settings, appends it, records an InsertPageCommand
		/// so the insertion can be undone, and returns the new page.
		/// </summary>
		public PageControl AddPage(Size pageSize)
		{
			PageControl pageControl = CreatePage(pageSize);
			AddPage(pageControl);
			_undoManager.AddCommand(new InsertPageCommand(this, pageControl));
			return pageControl;
		}

		/// <summary>
		/// Inserts an existing page at pageIndex, or appends it when the index is negative or past
		/// the end, and records nothing in the undo history. Pages from the end down to pageIndex
		/// each move one slot lower, carrying their containers, and then the new page takes the
		/// freed slot.
		/// </summary>
		public void AddPage(PageControl page, int pageIndex = -1)
		{
			if (pageIndex < 0 || pageIndex > _pages.Count)
			{
				pageIndex = _pages.Count;
			}

			// The control's width follows the page just added, and both pitch values are taken
			// from it before any layout below uses them.
			this.Width = page.Width;
			_pageHeight = page.Height;
			_pageHeightWithSpacing = page.Height + PAGE_SPACING;

			// The count is still the old one here, so this is the height of count+1 pages: adding
			// a third 1008-high page gives 1008 + 1013*2 = 3034.
			this.Height = page.Height + (_pageHeightWithSpacing * _pages.Count);

			Canvas.SetLeft(page, 0);
			// A slot's top is the pitch times the index, for example 2026 for index 2 with default
			// pages.
			Canvas.SetTop(page, _pageHeightWithSpacing * pageIndex);

			// Pages sit at the lowest z-index so every container draws over them.
			Panel.SetZIndex(page, int.MinValue);

			// Shifting runs from the last page backward because ShiftPageDown finds a page's
			// containers by location. If page i moved first, its containers would land in page
			// i+1's area and then be moved again along with that page.
			for (int i = _pages.Count - 1; i >= pageIndex; i--)
			{
				ShiftPageDown(_pages[i]);
			}

			_pages.Insert(pageIndex, page);

			_canvas.Children.Add(page);

			if (OnAddedPage != null)
			{
				OnAddedPage();
			}

			FormIsDirty(true);
		}

		/// <summary>
		/// Applies the stored grid size and visibility so that a new page matches the existing
		/// ones.
		/// </summary>
		private PageControl CreatePage(Size pageSize)
		{
			PageControl page = new PageControl
			{
				Width = pageSize.Width,
				Height = pageSize.Height,
			};

			page.SetGridSize(_gridSize);
			page.ShowGrid(_showGrid);

			return page;
		}

		/// <summary>
		/// Removes pages starting from the last one so no remaining page needs shifting; each
		/// removal is its own undo entry.
		/// </summary>
		public void DeleteAllPages()
		{
			while (_pages.Count > 0)
			{
				DeletePage(_pages.Count - 1);
			}
		}

		/// <summary>
		/// Out-of-range indices are ignored, and so is any index when there are no pages. Otherwise
		/// the page's containers are deleted first and then the page itself. The container
		/// deletions and the DeletePageCommand share one batch, so a single undo restores both the
		/// page and its contents.
		/// </summary>
		public void DeletePage(int pageIndex)
		{
			if (_pages.Count <= 0 || pageIndex < 0 || pageIndex >= _pages.Count)
			{
				return;
			}

			PageControl page = _pages[pageIndex];
			_batchDeleteCommand = new BatchCommand();

			// Containers must go before the page is removed. DeletePage(page) shifts later pages
			// up into the vacated slot, and anything left there would then count as part of the
			// next page.
			DeleteContainersFromPage(page);

			int index = DeletePage(page);

			_batchDeleteCommand.AddCommand(new DeletePageCommand(this, page, index));

			_undoManager.AddCommand(_batchDeleteCommand);
		}

		/// <summary>
		/// Removes the page from the list and the canvas, sets the height for the remaining pages
		/// (0 when none are left) and moves every later page, with its containers, up one slot. It
		/// returns the page's former index and records no undo command.
		/// </summary>
		public int DeletePage(PageControl page)
		{
			int index = GetPageIndex(page);

			_pages.Remove(page);

			_canvas.Children.Remove(page);

			if (_pages.Count <= 0)
			{
				Height = 0;
			}
			else
			{
				// For example, with two 1008-high pages left the height is 1008 + 1013 = 2021.
				Height = _pageHeight + (_pageHeightWithSpacing * (_pages.Count - 1)); 
			}

			// Forward order is used here because the slot at index is empty once the page, and
			// through DeletePage(int) its containers, are gone. Each later page therefore moves
			// into an empty slot before the next one follows.
			for (int i = index; i < _pages.Count; i++)
			{
				ShiftPageUp(_pages[i]);
			}
			if (OnDeletedPage != null)
			{
				OnDeletedPage();
			}
			FormIsDirty(true);

			return index;
		}

		/// <summary>
		/// Compares by reference; a page that is not in the list yields 0, the same as the first
		/// page.
		/// </summary>
		private int GetPageIndex(PageControl page)
		{
			for (int i = 0; i < _pages.Count; i++)
			{
				if (_pages[i] == page)
				{
					return i;
				}
			}

			return 0;
		}

		/// <summary>
		/// Built from the Canvas.Left and Canvas.Top attached values and the declared Width and
		/// Height, not from ActualWidth and ActualHeight.
		/// </summary>
		private Rect GetBoundingRect(System.Windows.Controls.Control control)
		{
			double left = Canvas.GetLeft(control);
			double top = Canvas.GetTop(control);
			double width = control.Width;
			double height = control.Height;

			return new Rect(left, top, width, height);
		}

		#region Containers

		/// <summary>
		/// The containers are the canvas children of that type, which excludes pages and the
		/// rubber-band rectangle; the sequence is lazy and reads the canvas each time it is
		/// enumerated.
		/// </summary>
		public IEnumerable<ContainerControl> Containers
		{
			get { return _canvas.Children.OfType<ContainerControl>(); }
		}

		public IEnumerable<ContainerControl> SelectedContainers
		{
			get { return Containers.Where(c => c.IsSelected); }
		}

		public IEnumerable<ContainerControl> DeselectedContainers
		{
			get { return Containers.Where(c => !c.IsSelected); }
		}

		#region Adding

		/// <summary>
		/// Only text payloads that parse as a ContainerControl.Types name, such as EditBox, create
		/// anything; other drops are ignored. The drop point is snapped without a size, and the new
		/// group replaces the current selection.
		/// </summary>
		private void _canvas_Drop(object sender, DragEventArgs e)
		{
			IDataObject data = e.Data;
			if (data.GetDataPresent(DataFormats.Text))
			{
				string text = data.GetData(DataFormats.Text) as string;
				if (!string.IsNullOrEmpty(text))
				{
					ContainerControl.Types containerType;
					if (Enum.TryParse(text, out containerType))
					{
						DeselectAllContainers();

						Point point = GetClosestSnapPoint(e.GetPosition(_canvas));

						AddContainerGroup(containerType, point);
					}
				}
			}
		}

		/// <summary>
		/// Builds the group's containers through the factory and places them relative to each
		/// other, starting at groupTopLeftPosition. A factory result of null adds nothing.
		/// </summary>
		private void AddContainerGroup(ContainerControl.Types type, Point groupTopLeftPosition)
		{
			ContainerGroup containerGroup = _containerFactory.CreateContainerGroup(type);
			if (containerGroup == null)
			{
				return;
			}

			// A dropped radio group gets a fresh group name for all its buttons. A single dropped
			// radio button joins the group of the nearest existing radio button, chosen before the
			// loop adds it, so the button can't match itself.
			if (type == ContainerControl.Types.RadioButtonGroup)
			{
				AssignUniqueRadioGroupName(containerGroup);
			}
			if (type == ContainerControl.Types.RadioButton)
			{
				AssignClosestRadioGroupName(containerGroup.Items[0].Container, groupTopLeftPosition);
			}

			// Opening the batch makes AddContainer record each insertion. After the loop the batch
			// is pushed as one undo step and cleared, so later additions outside a group are not
			// recorded into it.
			_batchInsertCommand = new BatchCommand();

			ContainerControl previousContainer = null;
			Point topLeft = groupTopLeftPosition;
			foreach (ContainerGroupItem containerGroupItem in containerGroup.Items)
			{
				ContainerControl container = containerGroupItem.Container;
				var location = containerGroupItem.RelativeLocation;

				// A Bottom item goes 24 below the previous item's top-left and a Right item goes
				// the previous width plus 6 to its right: with the previous item at (100,200) and
				// 80 wide, these give (100,224) and (186,200). Any other location reuses the last
				// computed position, which for the first item is the drop point, so the first item
				// can't be Bottom or Right.
				if (location == ContainerGroupItem.RelativeLocations.Bottom)
				{
					topLeft = previousContainer.TopLeft + new Vector(0, 24);
				}
				if (location == ContainerGroupItem.RelativeLocations.Right)
				{
					topLeft = previousContainer.TopLeft + new Vector(previousContainer.Width + 6, 0);
				}
				AddContainer(container, topLeft);
				previousContainer = containerGroupItem.Container;

				// Named before it is selected, so the property panel shows the name.
				AssignUniqueName(container, containerGroup);

				// The Top item becomes primary and fully deselects the old primary, while the
				// other items join as secondary, so the whole group ends up selected together.
				if (location == ContainerGroupItem.RelativeLocations.Top)
				{
					PrimarySelectContainer(containerGroupItem.Container, false);
				}
				else
				{
					SecondarySelectContainer(containerGroupItem.Container);
				}
			}

			_undoManager.AddCommand(_batchInsertCommand);
			_batchInsertCommand = null;
		}

		/// <summary>
		/// Derives a name from the group label or the container's text, strips it to letters,
		/// digits and underscores, and then makes it unique.
		/// </summary>
		private void AssignUniqueName(ContainerControl container, ContainerGroup group)
		{
			string name = GenerateContainerNameFromLabel(container, group);
			name = ConvertToProperControlName(name);

			AssignUniqueName(container, name);
		}

		/// <summary>
		/// Appends 1, 2, ... until no container has the name and the name isn't empty. With Name
		/// and Name1 taken the result is Name2, and an empty request becomes the first free number.
		/// A container already on the canvas counts against itself, unlike in
		/// GetUniqueContainerName.
		/// </summary>
		private void AssignUniqueName(ContainerControl container, string desiredName)
		{
			string fieldName = desiredName;
			int index = 1;
			while (GetContainerByName(fieldName) != null || string.IsNullOrEmpty(fieldName))
			{
				fieldName = desiredName + index.ToString();
				index++;
			}
			container.FieldName = fieldName;
		}

		/// <summary>
		/// Chooses a base name by container type. Text or labels starting with the prefixes checked
		/// below fall back to the type's default name. Radio buttons always get their group name,
		/// an underscore and their text, labels get the label text plus Label, and unlisted types
		/// use the default name.
		/// </summary>
		private string GenerateContainerNameFromLabel(ContainerControl container, ContainerGroup group)
		{
			string containerName = "";

			switch (container.Type)
			{
				case ContainerControl.Types.CheckBox:
					containerName = container.Text;
					if (containerName.StartsWith("Item"))
					{
						containerName = container.GetDefaultName();
					}

					// Check boxes in a group with more than one item are prefixed with the group
					// label, for example Colors_Red; a missing group or a single-item group leaves
					// the name unprefixed.
					if (group?.Items?.Count > 1)
					{
						containerName = group.LabelText + "_" + containerName;
					}
					break;

				case ContainerControl.Types.ComboBox:
				case ContainerControl.Types.DateTimePicker:
				case ContainerControl.Types.EditBox:
				case ContainerControl.Types.ListBox:
					containerName = group.LabelText;
					if (containerName.StartsWith("Label:") || containerName.StartsWith("Items:") || containerName.StartsWith("Date/Time:"))
					{
						containerName = container.GetDefaultName();
					}
					break;

				case ContainerControl.Types.Label:
					containerName = group.LabelText + "Label";
					if (containerName.StartsWith("Label:"))
					{
						containerName = container.GetDefaultName();
					}
					break;

				case ContainerControl.Types.RadioButton:
					containerName = container.Text;
					if (containerName.StartsWith("Item"))
					{
						containerName = container.GetDefaultName();
					}
					containerName = container.GroupName + "_" + containerName;
					break;

				case ContainerControl.Types.Image:
				case ContainerControl.Types.SignaturePad:
				case ContainerControl.Types.Line:
				case ContainerControl.Types.Undefined:
				case ContainerControl.Types.TextBox:
				default:
					containerName = container.GetDefaultName();
					break;
			}

			return containerName;
		}

		/// <summary>
		/// Every radio button in the group gets the same unique group name derived from the group
		/// label; items of other types are left alone.
		/// </summary>
		private void AssignUniqueRadioGroupName(ContainerGroup containerGroup)
		{
			string groupName = GetUniqueGroupName(containerGroup.LabelText);
			foreach (ContainerGroupItem item in containerGroup.Items)
			{
				ContainerControl container = item.Container;
				if (container.Type == ContainerControl.Types.RadioButton)
				{
					container.GroupName = groupName;
				}
			}
		}

		/// <summary>
		/// When no group name is found nearby, a new unique group is created from the button's own
		/// text.
		/// </summary>
		private void AssignClosestRadioGroupName(ContainerControl container, Point containerPosition)
		{

			string groupName = GetClosestGroupName(containerPosition);
			if (groupName == "")
			{
				groupName = GetUniqueGroupName(container.Text);
			}
			container.GroupName = groupName;
		}

		/// <summary>
		/// Label text starting with Item, which includes Items:, is replaced by RadioGroup before
		/// cleaning. A numeric suffix is then added until no container uses the group name:
		/// RadioGroup, RadioGroup1 and so on.
		/// </summary>
		private string GetUniqueGroupName(string defaultName)
		{
			if (defaultName.StartsWith("Items:") || defaultName.StartsWith("Item"))
			{
				defaultName = "RadioGroup";
			}
			defaultName = ConvertToProperControlName(defaultName);

			string groupName = defaultName;
			int index = 1;
			while (GetContainerByGroupName(groupName) != null)
			{
				groupName = defaultName + index.ToString();
				index++;
			}
			return groupName;
		}

		/// <summary>
		/// Picks the radio button whose top-left is nearest by squared distance, which orders the
		/// same way as true distance; ties keep the earlier one in canvas order. It returns "" when
		/// there are no radio buttons.
		/// </summary>
		private string GetClosestGroupName(Point containerPosition)
		{
			string groupName = "";
			double closestDistanceSquared = double.MaxValue;
			foreach (ContainerControl otherContainer in Containers)
			{
				if (otherContainer.Type == ContainerControl.Types.RadioButton)
				{
					Vector vector = containerPosition - otherContainer.TopLeft;
					if (vector.LengthSquared < closestDistanceSquared)
					{
						closestDistanceSquared = vector.LengthSquared;
						groupName = otherContainer.GroupName;
					}
				}
			}

			return groupName;
		}

		/// <summary>
		/// Returns the first container in canvas order whose GroupName equals name, or null.
		/// </summary>
		public ContainerControl GetContainerByGroupName(string name)
		{
			foreach (ContainerControl container in Containers)
			{
				if (container.GroupName == name)
				{
					return container;
				}
			}
			return null;
		}

		/// <summary>
		/// Places each container at the canvas origin with a unique field name, then marks the form
		/// dirty. This skips the event wiring, rounding and undo recording that AddContainer
		/// performs.
		/// </summary>
		public void AddMobileOnlyContainers(List<ContainerControl> containers)
		{
			foreach (ContainerControl container in containers)
			{
				container.SetValue(Canvas.LeftProperty, 0d);
				container.SetValue(Canvas.TopProperty, 0d);
				container.FieldName = GetUniqueContainerName(container.FieldName);
				_canvas.Children.Add(container);
			}
			FormIsDirty(true);
		}

		/// <summary>
		/// Takes the containers off the canvas without a dirty notification or undo entry.
		/// </summary>
		public void RemoveMobileOnlyContainers(List<ContainerControl> containers)
		{
			foreach (ContainerControl container in containers)
			{
				_canvas.Children.Remove(container);
			}
		}

		/// <summary>
		/// Re-adds a container at its own current position, as Paste and SetPages do.
		/// </summary>
		private void AddContainer(ContainerControl container)
		{
			AddContainer(container, container.TopLeft);
		}

		/// <summary>
		/// Null is ignored. The container takes the current navigation mode, its selection, z-order
		/// and dirty events are routed to this control, and it is placed at the rounded position.
		/// An InsertCommand is recorded only while a batch is open.
		/// </summary>
		private void AddContainer(ContainerControl container, Point position)
		{
			if (container == null)
			{
				return;
			}

			container.SetNavigationMode(_navigationMode);

			container.OnPreviewSelectionStateChanged += container_OnPreviewSelectionStateChanged;
			container.OnSelectionStateChanged += container_OnSelectionStateChanged;
			container.OnBringToFront += container_OnBringToFront;
			container.OnSendToBack += container_OnSendToBack;

			container.SetValue(Canvas.LeftProperty, ((double)position.X).Round());
			container.SetValue(Canvas.TopProperty, ((double)position.Y).Round());

			_canvas.Children.Add(container);

			container.OnContainerIsDirty += new IsDirtyHandler(FormIsDirty);

			if (_batchInsertCommand != null)
			{
				_batchInsertCommand.AddCommand(new InsertCommand(_canvas, container));
			}

			FormIsDirty(true);
		}

		public event ContainerHandler OnPreviewSelectionStateChanged;
		/// <summary>
		/// Relays a container's pre-change selection notification to listeners of this control.
		/// </summary>
		void container_OnPreviewSelectionStateChanged(ContainerControl container)
		{
			if (OnPreviewSelectionStateChanged != null)
			{
				OnPreviewSelectionStateChanged(container);
			}
		}
		public event ContainerHandler OnSelectionStateChanged;
		void container_OnSelectionStateChanged(ContainerControl container)
		{
			// A container deselected from outside, as after an undo, is no longer the primary one.
			if (container == _primarySelectedContainer && !container.IsPrimarySelected)
			{
				_primarySelectedContainer = null;
			}
			if (OnSelectionStateChanged != null)
			{
				OnSelectionStateChanged(container);
			}
		}

		/// <summary>
		/// Returns the first container in canvas order with an exact, case-sensitive field-name
		/// match, or null.
		/// </summary>
		public ContainerControl GetContainerByName(string name)
		{
			foreach (ContainerControl container in Containers)
			{
				if (container.FieldName == name)
				{
					return container;
				}
			}
			return null;
		}

		/// <summary>
		/// Names that clean to empty become "Control". After that, numeric suffixes are added until
		/// no other container has the name; the name of the container being renamed is not taken.
		/// </summary>
		public string GetUniqueContainerName(string requestedName, ContainerControl renamedContainer = null)
		{
			// Only Letters, Numbers & Underscores!
			string containerName = ConvertToProperControlName(requestedName);
			containerName = containerName.Replace(' ', '_');

			if (string.IsNullOrEmpty(containerName))
			{
				containerName = "Control";
			}

			// For example, "first name" cleans to first_name, and if other containers hold
			// first_name and first_name1 the result is first_name2.
			string name = containerName;
			int index = 1;
			while (Containers.Any(c => c != renamedContainer && c.FieldName == name))
			{
				name = containerName + index.ToString();
				index++;
			}

			return name;
		}

		/// <summary>
		/// Spaces become underscores, and then every character other than a Unicode letter or
		/// digit, whitespace or an underscore is dropped: "Date/Time: 1" becomes DateTime_1.
		/// Whitespace other than spaces, such as tabs, passes through.
		/// </summary>
		private string ConvertToProperControlName(string text)
		{
			// Only Letters, Numbers & Underscores!
			text = text.Replace(' ', '_');

			// remove any chars that aren't letters (any language), digits or underscores
			text = new string(Array.FindAll(text.ToCharArray(), c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || c == '_'));
			return text;
		}

		/// <summary>
		/// &amp;= evaluates both sides, so every container's Validate runs even after one fails;
		/// the result is true only if all of them pass, and it is true for an empty form.
		/// </summary>
		public bool Validate()
		{
			bool isValid = true;

			foreach (ContainerControl container in Containers)
			{
				isValid &= container.Validate();
			}

			return isValid;
		}

		#endregion Adding

		#region z-order

		void container_OnBringToFront(ContainerControl container)
		{
			BringContainerToFront(container);
		}

		void container_OnSendToBack(ContainerControl container)
		{
			SendContainerToBack(container);
		}

		/// <summary>
		/// Each selected container is raised in turn above all the others, so the selection ends
		/// stacked above everything in enumeration order.
		/// </summary>
		public void BringSelectedContainersToFront()
		{
			foreach (ContainerControl container in SelectedContainers)
			{
				BringContainerToFront(container);
			}
		}

		public void SendSelectedContainersToBack()
		{
			foreach (ContainerControl container in SelectedContainers)
			{
				SendContainerToBack(container);
			}
		}

		/// <summary>
		/// The target gets one more than the highest z-index among the other containers, counting
		/// from 0: with others at 0 and 3 it gets 4, and alone it gets 1. Pages are not containers
		/// and keep their minimum z-index.
		/// </summary>
		public void BringContainerToFront(ContainerControl targetContainer)
		{
			int maxZIndex = 0;
			foreach (ContainerControl container in Containers)
			{
				if (container != targetContainer)
				{
					int zIdex = Panel.GetZIndex(container);
					maxZIndex = Math.Max(maxZIndex, zIdex);
				}
			}
			Panel.SetZIndex(targetContainer, maxZIndex + 1);

			FormIsDirty(true);
		}

		/// <summary>
		/// Mirrors BringContainerToFront: the target goes one below the lowest other z-index, so it
		/// gets at most -1.
		/// </summary>
		public void SendContainerToBack(ContainerControl targetContainer)
		{
			int minZIndex = 0;
			foreach (ContainerControl container in Containers)
			{
				if (container != targetContainer)
				{
					int zIdex = Panel.GetZIndex(container);
					minZIndex = Math.Min(minZIndex, zIdex);
				}
			}
			Panel.SetZIndex(targetContainer, minZIndex - 1);

			FormIsDirty(true);
		}

		#endregion

		#region Deleting

		/// <summary>
		/// Walks the canvas children backward so that removals don't shift indexes still to be
		/// visited; all the deletions form one undo batch.
		/// </summary>
		public void DeleteAllContainers()
		{
			_batchDeleteCommand = new BatchCommand();

			for (int i = (_canvas.Children.Count - 1); i >= 0; i--)
			{
				ContainerControl container = _canvas.Children[i] as ContainerControl;
				if (container != null)
				{
					DeleteContainer(container);
				}
			}

			_undoManager.AddCommand(_batchDeleteCommand);
		}

		/// <summary>
		/// Uses the same backward walk and single batch as DeleteAllContainers, limited to selected
		/// containers.
		/// </summary>
		public void DeleteSelectedContainers()
		{
			_batchDeleteCommand = new BatchCommand();

			for (int i = (_canvas.Children.Count - 1); i >= 0; i--)
			{
				ContainerControl container = _canvas.Children[i] as ContainerControl;
				if (container != null && container.IsSelected)
				{
					DeleteContainer(container);
				}
			}

			_undoManager.AddCommand(_batchDeleteCommand);
		}

		public event ContainerHandler OnDeletedContainer;
		/// <summary>
		/// Removes the container, notifies OnDeletedContainer and records a DeleteCommand in
		/// _batchDeleteCommand, which the caller must already have created.
		/// </summary>
		private void DeleteContainer(ContainerControl container)
		{
			_canvas.Children.Remove(container);
			if (OnDeletedContainer != null)
			{
				OnDeletedContainer(container);
			}
			_batchDeleteCommand.AddCommand(new DeleteCommand(_canvas, container));
			FormIsDirty(true);
		}

		#endregion
		
		/// <summary>
		/// The deletions go into the current _batchDeleteCommand, so callers must open one first,
		/// as DeletePage(int) does.
		/// </summary>
		public void DeleteContainersFromPage(PageControl page)
		{
			List<ContainerControl> containers = GetContainersLocatedOnPage(page);
			foreach (ContainerControl container in containers)
			{
				DeleteContainer(container);
			}
		}

		/// <summary>
		/// Moves the page and its containers one slot up. The containers are gathered before the
		/// page moves, while their top-left points still lie inside it.
		/// </summary>
		public void ShiftPageUp(PageControl page)
		{
			List<ContainerControl> containers = GetContainersLocatedOnPage(page);
			foreach (ContainerControl container in containers)
			{
				container.Top -= _pageHeightWithSpacing;
			}
			page.Top -= _pageHeightWithSpacing;
		}

		/// <summary>
		/// Moves the page and its containers one slot down, gathering the containers before the
		/// page moves.
		/// </summary>
		public void ShiftPageDown(PageControl page)
		{
			List<ContainerControl> containers = GetContainersLocatedOnPage(page);
			foreach (ContainerControl container in containers)
			{
				container.Top += _pageHeightWithSpacing;
			}
			page.Top += _pageHeightWithSpacing;
		}

		/// <summary>
		/// A container counts as on the page when its top-left point lies within the page
		/// rectangle, edges included, which is tested by shrinking its rectangle to zero size. With
		/// default pages a container at top 1020 is on the second page (1013 to 2021), and one
		/// starting in the 5-unit gap between pages is on none.
		/// </summary>
		public List<ContainerControl> GetContainersLocatedOnPage(PageControl page)
		{
			List<ContainerControl> containers = new List<ContainerControl>();

			Rect pageRect = GetBoundingRect(page);
			foreach (ContainerControl container in Containers)
			{
				Rect controlRect = GetBoundingRect(container);
				controlRect.Width = 0;
				controlRect.Height = 0;

				if (pageRect.IntersectsWith(controlRect))
				{
					containers.Add(container);
				}
			}

			return containers;
		}

		#region Selecting/Deselecting

		/// <summary>
		/// Raises PropertyChanged on every set, even when the value is unchanged.
		/// </summary>
		public bool IsDragSelectionRectangleVisible
		{
			get
			{
				return _isDragSelectionRectangleVisible;
			}
			set
			{
				_isDragSelectionRectangleVisible = value;
				NotifyPropertyChanged("IsDragSelectionRectangleVisible");
			}
		}

		/// <summary>
		/// Adds all unselected containers as secondary, then makes one of them primary if no
		/// primary is left; an existing primary keeps its role.
		/// </summary>
		public void SelectAllContainers()
		{
			foreach (ContainerControl container in DeselectedContainers)
			{
				SecondarySelectContainer(container);
			}
			PromoteSecondarySelectionToPrimaryIfNecessary();
		}

		/// <summary>
		/// Adds every container the rubber band touches to the selection as secondary. Containers
		/// already selected keep their state and nothing is deselected here, since a plain press
		/// cleared the selection on button down. A primary is then chosen if none exists.
		/// </summary>
		private void SelectIntersectingContainers()
		{
			ContainerControl exceptThisOne = null;

			Rect dragSelectionRect = new Rect
			{
				X = Canvas.GetLeft(_dragSelectionRectangle),
				Y = Canvas.GetTop(_dragSelectionRectangle),
				Width = _dragSelectionRectangle.Width,
				Height = _dragSelectionRectangle.Height,
			};

			foreach (ContainerControl container in Containers)
			{
				if (container.IntersectsWith(dragSelectionRect))
				{
					if (!container.IsSelected)
					{
						SecondarySelectContainer(container);
					}
				}
				PromoteSecondarySelectionToPrimaryIfNecessary();
			}
			PrimarySelectContainer(exceptThisOne, true);
		}

		/// <summary>
		/// Null or the current primary is a no-op. The old primary becomes secondary when
		/// secondSelectPreviousPrimarySelection is true, as for a Ctrl-click that adds to the
		/// selection, and is deselected otherwise.
		/// </summary>
		private void PrimarySelectContainer(ContainerControl container, bool secondSelectPreviousPrimarySelection)
		{
			if (container == null || container == _primarySelectedContainer)
			{
				return;
			}

			if (_primarySelectedContainer != null)
			{
				if (secondSelectPreviousPrimarySelection)
				{
					_primarySelectedContainer.SelectionState = SelectionStates.SecondarySelected;
				}
				else
				{
					_primarySelectedContainer.SelectionState = SelectionStates.Unselected;
				}
				_primarySelectedContainer = null;
			}

			container.SelectionState = SelectionStates.PrimarySelected;
			_primarySelectedContainer = container;
		}

		/// <summary>
		/// If the container was primary, the primary field is cleared, leaving no primary until one
		/// is chosen.
		/// </summary>
		private void SecondarySelectContainer(ContainerControl container)
		{
			if (container == null)
			{
				return;
			}
			container.SelectionState = SelectionStates.SecondarySelected;
			if (container == _primarySelectedContainer)
			{
				_primarySelectedContainer = null;
			}
		}

		public void DeselectAllContainers()
		{
			foreach (ContainerControl container in Containers)
			{
				DeselectContainer(container);
			}
		}

		/// <summary>
		/// A plain click uses this so the clicked container keeps its state and can then become
		/// primary.
		/// </summary>
		private void DeselectAllContainersExcept(ContainerControl containerToSkip)
		{
			foreach (ContainerControl container in Containers)
			{
				if (container != containerToSkip)
				{
					DeselectContainer(container);
				}
			}
		}

		/// <summary>
		/// Null is ignored; deselecting the primary also clears the primary field.
		/// </summary>
		private void DeselectContainer(ContainerControl container)
		{
			if (container == null)
			{
				return;
			}

			container.SelectionState = SelectionStates.Unselected;

			if (container == _primarySelectedContainer)
			{
				_primarySelectedContainer = null;
			}
		}

		/// <summary>
		/// Keeps the current primary while it is still a child of the canvas. Otherwise, when there
		/// is none or it was removed, the last secondary container in canvas order becomes primary;
		/// with no secondaries nothing changes.
		/// </summary>
		private void PromoteSecondarySelectionToPrimaryIfNecessary()
		{
			if (_primarySelectedContainer != null && _primarySelectedContainer.Parent == _canvas)
			{
				return;
			}

			ContainerControl secondarySelectedContainer = null;
			foreach (ContainerControl container in Containers)
			{
				if (container.IsSecondarySelected)
				{
					secondarySelectedContainer = container;
				}
			}

			PrimarySelectContainer(secondarySelectedContainer, false);
		}

		/// <summary>
		/// Union of the selected containers' rendered rectangles, starting from the canvas size as
		/// the minimum for left and top.
		/// </summary>
		private Rect GetSelectionBounds()
		{
			Rect rect = new Rect();

			double left = _canvas.ActualWidth;
			double top = _canvas.ActualHeight;
			double right = 0;
			double bottom = 0;
			foreach (ContainerControl container in SelectedContainers)
			{
				left = Math.Min(left, container.Left);
				top = Math.Min(top, container.Top);
				right = Math.Max(right, container.Left + container.ActualWidth);
				bottom = Math.Max(bottom, container.Top + container.ActualHeight);
			}

			rect.X = left;
			rect.Y = top;
			rect.Width = right - rect.X;
			rect.Height = bottom - rect.Y;

			return rect;
		}
		#endregion Selecting/Deselecting

		#region container dragging

		/// <summary>
		/// Dispatches a left-button press in priority order. A press on empty canvas or a page
		/// starts a rubber band. A press on a resize thumb starts resizing the primary container. A
		/// press on a container selects it and starts a drag.
		/// </summary>
		private void _canvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_dragStartMousePosition = e.GetPosition(_canvas);

			// start dragging selection rectangle
			if (e.Source is PageControl || e.Source == _canvas)
			{
				// Presses at negative canvas coordinates start nothing.
				if (_dragStartMousePosition.X < 0 || _dragStartMousePosition.Y < 0)
				{
					return;
				}

				_isDraggingSelectionRectangle = true;
				// Without Ctrl the rubber band starts a new selection; with Ctrl it adds to the
				// current one.
				if (!IsCtrlKeyPressed())
				{
					DeselectAllContainers();
				}
				Canvas.SetLeft(_dragSelectionRectangle, _dragStartMousePosition.X);
				Canvas.SetTop(_dragSelectionRectangle, _dragStartMousePosition.Y);
				_dragSelectionRectangle.Width = 0;
				_dragSelectionRectangle.Height = 0;
				// Capturing the mouse keeps move and up events arriving even when the pointer
				// leaves the canvas.
				_canvas.CaptureMouse();

				return;
			}

			_draggedThumb = IsAThumb(e.OriginalSource as UIElement);
			if (_draggedThumb != null)
			{
				// you clicked on a thumb
				_isDraggingThumb = true;
				_draggedThumb.CaptureMouse();
				// Resize steps are computed from this start rectangle, and the undo totals and the
				// starting line slope are reset for the new gesture.
				_dragStartPrimaryContainerRect = _primarySelectedContainer.BoundingRect;

				_undoResizeBottomRightOffset.X = _undoResizeBottomRightOffset.Y = 0;
				_undoResizeTopLeftOffset.X = _undoResizeTopLeftOffset.Y = 0;
				_undoInitialLineSlope = _primarySelectedContainer.LineSlope;
				e.Handled = true;
				return;
			}

			ContainerControl thisContainer = e.Source as ContainerControl;
			if (thisContainer == null)
			{
				return;
			}

			// Ctrl-clicking a container that is already selected only removes it from the
			// selection and starts no drag.
			if (IsCtrlKeyPressed() && thisContainer.IsSelected)
			{
				DeselectContainer(thisContainer);
				PromoteSecondarySelectionToPrimaryIfNecessary();
				e.Handled = true;
				return;
			}

			// A Ctrl-click, or a click on an already selected container, keeps the selection and
			// makes this container primary, demoting the old primary to secondary. A plain click
			// on an unselected container selects only that container.
			if (IsCtrlKeyPressed() || thisContainer.IsSelected)
			{
				PrimarySelectContainer(thisContainer, true);
			}
			else
			{
				DeselectAllContainersExcept(thisContainer);
				PrimarySelectContainer(thisContainer, false);
			}

			// start dragging container
			_previousPrimaryContainerTopLeft = _primarySelectedContainer.TopLeft;
			// Grabbing a container whose top-left is at (100,100) at the point (105,105) gives an
			// offset of (5,5).
			_dragMouseToContainerTopLeftOffset = _dragStartMousePosition - _primarySelectedContainer.TopLeft;
			thisContainer.CaptureMouse();
			_isDraggingContainer = true;
			_undoMouseDragOffset.X = _undoMouseDragOffset.Y = 0;
			e.Handled = true;
		}

		/// <summary>
		/// Each move updates whichever gesture is active. Container drags and thumb resizes wait
		/// until the cursor passes the system drag distance, so a simple click doesn't nudge
		/// anything.
		/// </summary>
		private void _canvas_MouseMove(object sender, MouseEventArgs e)
		{
			if (_isDraggingContainer || _isDraggingThumb || _isDraggingSelectionRectangle)
			{
				_currentMousePosition = e.GetPosition(_canvas);
			}

			if (_isDraggingContainer)
			{
				if (ExceededMinimumDragDistance(_currentMousePosition))
				{
					 // The offset is the wanted top-left (cursor minus grab offset) minus the
					 // top-left the last step left. With grab offset (5,5) and the primary at
					 // (100,100), a cursor at (120,107) asks for (15,2). Snapping and clamping may
					 // change that, so the actual top-left is read back afterwards.
					 DragSelectedContainers(_currentMousePosition - _previousPrimaryContainerTopLeft - _dragMouseToContainerTopLeftOffset);
					_previousPrimaryContainerTopLeft = _primarySelectedContainer.TopLeft;
				}
			}
			else if (_isDraggingThumb && _draggedThumb != null)
			{
				if (ExceededMinimumDragDistance(_currentMousePosition))
				{
					DragResizePrimaryContainer((ThumbLocations)_draggedThumb.Tag, _currentMousePosition);
				}
			}
			else if (_isDraggingSelectionRectangle)
			{
				// The rubber band spans the start point and the cursor in any direction. Width and
				// height are absolute differences and the top-left takes the smaller coordinates,
				// so dragging from (50,50) to (20,80) gives a 30x30 rectangle at (20,50).
				IsDragSelectionRectangleVisible = true;

				Vector mouseVector = _currentMousePosition - _dragStartMousePosition;
				_dragSelectionRectangle.Width = Math.Abs(mouseVector.X);
				_dragSelectionRectangle.Height = Math.Abs(mouseVector.Y);
				Canvas.SetLeft(_dragSelectionRectangle, _dragStartMousePosition.X + Math.Min(mouseVector.X, 0));
				Canvas.SetTop(_dragSelectionRectangle, _dragStartMousePosition.Y + Math.Min(mouseVector.Y, 0));
			}
		}

		private void _canvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// The drag-distance latch is reset first, and each stop method then acts only if its
			// own gesture is active.
			_exceededMinimunDragDistance = false;
			StopDraggingContainer();
			StopDraggingThumb();
			StopDraggingSelectionRectangle();
		}

		public event ContainerHandler OnDraggedContainer;
		/// <summary>
		/// Ends a mouse drag: releases capture and raises OnDraggedContainer. If the containers
		/// moved, it records one MoveCommand per selected container with the total offset, all in
		/// one batch.
		/// </summary>
		public void StopDraggingContainer()
		{
			if (_isDraggingContainer)
			{
				_isDraggingContainer = false;

				if (_primarySelectedContainer == null)
				{
					return;
				}
				if (_primarySelectedContainer.IsMouseCaptured)
				{
					_primarySelectedContainer.ReleaseMouseCapture();
				}
				if (OnDraggedContainer != null)
				{
					OnDraggedContainer(_primarySelectedContainer);
				}

				// Only a real move is recorded, so a click without movement leaves no undo entry.
				if (_undoMouseDragOffset.X != 0 || _undoMouseDragOffset.Y != 0)
				{
					BatchCommand batchCommand = new BatchCommand();
					foreach (ContainerControl container in SelectedContainers)
					{
						batchCommand.AddCommand(new MoveCommand(container, _undoMouseDragOffset));
					}
					_undoManager.AddCommand(batchCommand);

					FormIsDirty(true);
				}
			}
		}

		public event ContainerHandler OnResizedContainer;

		/// <summary>
		/// Ends a thumb resize: releases capture and raises OnResizedContainer. When any offset
		/// changed, it records one ResizeCommand with the accumulated top-left and bottom-right
		/// offsets and a flag for whether the line slope differs from its start.
		/// </summary>
		private void StopDraggingThumb()
		{
			if (_isDraggingThumb)
			{
				_isDraggingThumb = false;
				if (_draggedThumb != null && _draggedThumb.IsMouseCaptured)
				{
					_draggedThumb.ReleaseMouseCapture();
				}

				if (_primarySelectedContainer == null)
				{
					return;
				}
				if (OnResizedContainer != null)
				{
					OnResizedContainer(_primarySelectedContainer);
				}

				bool resetTheIntialLineSlope = _primarySelectedContainer.LineSlope == _undoInitialLineSlope ? false : true;

				if (_undoResizeTopLeftOffset.X != 0 || _undoResizeTopLeftOffset.Y != 0 || _undoResizeBottomRightOffset.X != 0 || _undoResizeBottomRightOffset.Y != 0)
				{
					_undoManager.AddCommand(new ResizeCommand(_primarySelectedContainer, _undoResizeTopLeftOffset, _undoResizeBottomRightOffset, resetTheIntialLineSlope));

					FormIsDirty(true);

				}
			}
		}

		/// <summary>
		/// The selection is applied once, on release, from the final rectangle.
		/// </summary>
		public void StopDraggingSelectionRectangle()
		{
			if (_isDraggingSelectionRectangle)
			{
				_isDraggingSelectionRectangle = false;
				IsDragSelectionRectangleVisible = false;
				SelectIntersectingContainers();

				if (_canvas.IsMouseCaptured)
				{
					_canvas.ReleaseMouseCapture();
				}
			}
		}
		
		private bool IsCtrlKeyPressed()
		{
			return (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
		}

		/// <summary>
		/// Uses the system's minimum horizontal and vertical drag distances; once crossed, the
		/// threshold stays crossed until button up.
		/// </summary>
		private bool ExceededMinimumDragDistance(Point mousePosition)
		{
			if (!_exceededMinimunDragDistance)
			{
				Vector mouseVector = mousePosition - _dragStartMousePosition;

				if (Math.Abs(mouseVector.X) > SystemParameters.MinimumHorizontalDragDistance
					|| Math.Abs(mouseVector.Y) > SystemParameters.MinimumVerticalDragDistance)
				{
					_exceededMinimunDragDistance = true;
				}
			}

			return _exceededMinimunDragDistance;
		}
		#endregion Dragging

		#region Change position and resize

		#region Keyboard Drag

		/// <summary>
		/// Keyboard drags skip snapping in DragSelectedContainers and raise OnDraggedContainer on
		/// every step. Call this before the keyboard moves and StopKeyboardDragging afterwards,
		/// which turns the total into one undo batch.
		/// </summary>
		public void StartKeyboardDragging()
		{
			_isKeyboardDragging = true;
			_undoKeyboardDragOffset.X = _undoKeyboardDragOffset.Y = 0;
		}

		/// <summary>
		/// Does nothing unless a keyboard drag was started.
		/// </summary>
		public void StopKeyboardDragging()
		{
			if (!_isKeyboardDragging)
			{
				return;
			}
			_isKeyboardDragging = false;

			if (_undoKeyboardDragOffset.X != 0 || _undoKeyboardDragOffset.Y != 0)
			{
				BatchCommand batchCommand = new BatchCommand();
				foreach (ContainerControl container in SelectedContainers)
				{
					batchCommand.AddCommand(new MoveCommand(container, _undoKeyboardDragOffset));
				}
				_undoManager.AddCommand(batchCommand);

				FormIsDirty(true);
			}
		}
		#endregion
		
		/// <summary>
		/// Moves every selected container by one offset measured on the primary, and does nothing
		/// without a primary. Mouse drags snap the primary's new top-left, passing its size so the
		/// snap can respect the page's bottom edge; keyboard drags don't snap. The offset is then
		/// clamped so no selected container leaves the form, and the applied offset is added to the
		/// matching undo total.
		/// </summary>
		public void DragSelectedContainers(Vector dragOffset)
		{
			if (_primarySelectedContainer == null)
			{
				return;
			}

			Point primaryTopLeft = _primarySelectedContainer.TopLeft + dragOffset;
			if (!_isKeyboardDragging)
			{
				primaryTopLeft = GetClosestSnapPoint(primaryTopLeft, _primarySelectedContainer.DesiredSize);
			}

			Vector snappedOffset = primaryTopLeft - _primarySelectedContainer.TopLeft;
			Vector clampedSnappedOffset = GetClampedOffset(snappedOffset);

			foreach (ContainerControl container in SelectedContainers)
			{
				container.MoveTo(container.TopLeft + clampedSnappedOffset);
			}

			if (_isKeyboardDragging)
			{
				_undoKeyboardDragOffset += clampedSnappedOffset;
				if (OnDraggedContainer != null)
				{
					OnDraggedContainer(_primarySelectedContainer);
				}
			}
			else
			{
				_undoMouseDragOffset += clampedSnappedOffset;
			}
		}

		/// <summary>
		/// Shrinks the offset on each axis until every selected container stays within 0 and the
		/// form size minus its own rendered size; the tightest container wins. A container at X=10
		/// with offset -30 would land at -20, so offset.X becomes -10 and the whole selection moves
		/// 10 left.
		/// </summary>
		private Vector GetClampedOffset(Vector offset)
		{
			foreach (ContainerControl container in SelectedContainers)
			{
				Point newTopLeft = container.TopLeft + offset;
				double newX = newTopLeft.X.Clamp(0, (Width - container.ActualWidth));
				if (newX != newTopLeft.X)
				{
					if (Math.Abs(offset.X) > Math.Abs(newX - container.TopLeft.X))
					{
						offset.X = newX - container.TopLeft.X;
					}
				}
				double newY = newTopLeft.Y.Clamp(0, (Height - container.ActualHeight));
				if (newY != newTopLeft.Y)
				{
					if (Math.Abs(offset.Y) > Math.Abs(newY - container.TopLeft.Y))
					{
						offset.Y = newY - container.TopLeft.Y;
					}
				}
			}
			return offset;
		}

		/// <summary>
		/// Snaps a top-left with the item's size so that its right and bottom edges are taken into
		/// account.
		/// </summary>
		private Point GetClosestSnapPoint(Point topLeft, Size size)
		{
			topLeft.X = GetClosestSnapX(topLeft.X, size.Width);
			topLeft.Y = GetClosestSnapY(topLeft.Y, size.Height);

			return topLeft;
		}

		/// <summary>
		/// Snaps with temporary intervals and then restores the configured ones; keyboard resizing
		/// passes 1 and 1 so it works in whole units regardless of the grid.
		/// </summary>
		private Point GetClosestSnapPoint(Point point, int xSnapInterval, int ySnapInterval)
		{
			var saveXSnapInterval = _xSnapInterval;
			var saveYSnapInterval = _ySnapInterval;
			_xSnapInterval = xSnapInterval;
			_ySnapInterval = ySnapInterval;

			var result = GetClosestSnapPoint(point);

			_xSnapInterval = saveXSnapInterval;
			_ySnapInterval = saveYSnapInterval;
			return result;
		}

		private Point GetClosestSnapPoint(Point point)
		{
			point.X = GetClosestSnapX(point.X);
			point.Y = GetClosestSnapY(point.Y);
			return point;
		}

		/// <summary>
		/// Rounds x to the nearest multiple of the interval, then clamps it so an item of the given
		/// width still fits. With interval 8, 13 becomes 16; with a form width of 768 and an item
		/// width of 100, 705 rounds to 704 and is clamped to 668.
		/// </summary>
		private double GetClosestSnapX(double x, double width = 0)
		{
			x = (x / _xSnapInterval).Round() * _xSnapInterval;
			x = x.Clamp(0, (Width - width));
			return x;
		}

		/// <summary>
		/// Works within the page slot that y falls in. It snaps the page-relative y to the interval
		/// but uses the page bottom minus height when that is at least as close, then clamps to the
		/// form. With interval 8, 1008-high pages and height 20, y=990 is 2 away from both 992 and
		/// 988, so 988 is used; y=501 gives 504. A y in the gap after a page belongs to that page's
		/// slot.
		/// </summary>
		private double GetClosestSnapY(double y, double height = 0)
		{
			double pageTop = (int)(y / _pageHeightWithSpacing) * _pageHeightWithSpacing;
			y -= pageTop;

			double maxY = _pageHeight - height;
			double snapY = (y / _ySnapInterval).Round() * _ySnapInterval;
			if (Math.Abs(y - snapY) < Math.Abs(y - maxY))
			{
				y = snapY;
			}
			else
			{
				y = maxY;
			}

			y += pageTop;
			y = y.Clamp(0, (Height - height));

			return y;
		}

		/// <summary>
		/// Walks up from the element's visual parent, without testing the element itself, until it
		/// finds a Thumb whose Uid is resizeThumb. It returns null if a ContainerControl is reached
		/// first or the tree's root is passed.
		/// </summary>
		private Thumb IsAThumb(UIElement element)
		{
			while (element != null)
			{
				element = VisualTreeHelper.GetParent(element) as UIElement;
				if (element is Thumb && element.Uid == "resizeThumb")
				{
					return element as Thumb;
				}
				else if (element is ContainerControl)
				{
					// you clicked on a container, instead of a resizing thumb
					return null;
				}
			}
			return null;
		}
		#region Keyboard Resize
		/// <summary>
		/// Reads the primary's line slope, so a primary container must exist; also resets the
		/// resize undo totals.
		/// </summary>
		public void StartKeyboardResizing()
		{
			_isKeyboardResizing = true;
			_undoInitialLineSlope = _primarySelectedContainer.LineSlope;
			_undoResizeTopLeftOffset.X = _undoResizeTopLeftOffset.Y = 0;
			_undoResizeBottomRightOffset.X = _undoResizeBottomRightOffset.Y = 0;
		}
		/// <summary>
		/// Each step moves the right or bottom edge by offset from the container's current
		/// rectangle. Left and Right move the right edge, Up and Down move the bottom edge, and the
		/// sign of offset decides whether it grows or shrinks. Only the used coordinate of the
		/// point matters, and OnResizedContainer is raised after every step.
		/// </summary>
		public void KeyboardResize(Directions direction, int offset)
		{
			if (_primarySelectedContainer == null)
			{
				return;
			}
			_dragStartPrimaryContainerRect = _primarySelectedContainer.BoundingRect;
			switch (direction)
			{
				case Directions.Left:
					DragResizePrimaryContainer(ThumbLocations.Right, new Point(_dragStartPrimaryContainerRect.Right + offset, 0));
					break;
				case Directions.Up:
					DragResizePrimaryContainer(ThumbLocations.Bottom, new Point(0, _dragStartPrimaryContainerRect.Bottom + offset));
					break;
				case Directions.Right:
					DragResizePrimaryContainer(ThumbLocations.Right, new Point(_dragStartPrimaryContainerRect.Right + offset, 0));
					break;
				case Directions.Down:
					DragResizePrimaryContainer(ThumbLocations.Bottom, new Point(0, _dragStartPrimaryContainerRect.Bottom + offset));
					break;
				default:
					break;
			}
			if (OnResizedContainer != null)
			{
				OnResizedContainer(_primarySelectedContainer);
			}

		}

		/// <summary>
		/// Records a ResizeCommand with the totals whenever a keyboard resize was active, even if
		/// nothing changed.
		/// </summary>
		public void StopKeyboardResizing()
		{
			if (_isKeyboardResizing)
			{
				_isKeyboardResizing = false;

				bool resetTheIntialLineSlope = _primarySelectedContainer.LineSlope == _undoInitialLineSlope ? false : true;

				_undoManager.AddCommand(new ResizeCommand(_primarySelectedContainer, _undoResizeTopLeftOffset, _undoResizeBottomRightOffset, resetTheIntialLineSlope));

				FormIsDirty(true);

			}
		}
		 #endregion

		/// <summary>
		/// Computes the new rectangle from the start rectangle and the snapped thumb position, so
		/// each call is absolute and repeated calls don't compound. Lines may flip through their
		/// anchor and change slope. Other containers keep at least 10 by 10, and images, or any
		/// container with Shift held during a mouse resize, keep their aspect ratio.
		/// </summary>
		private void DragResizePrimaryContainer(ThumbLocations thumbLocation, Point desiredThumbPosition)
		{
			ContainerControl container = _primarySelectedContainer;
			if (container == null || thumbLocation == ThumbLocations.None)
			{
				return;
			}

			double top = _dragStartPrimaryContainerRect.Top;
			double left = _dragStartPrimaryContainerRect.Left;
			double width = _dragStartPrimaryContainerRect.Width;
			double height = _dragStartPrimaryContainerRect.Height;

			double newTop = top;
			double newLeft = left;
			double newWidth = width;
			double newHeight = height;

			double minWidth = 10;
			double minHeight = 10;

			bool atLeastOneModifierIsPressed = false;

			// Images always keep their aspect ratio when resized by mouse; keyboard resizing never
			// keeps it.
			if (container.Type == ContainerControl.Types.Image || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
			{
				if (!_isKeyboardResizing)
				{
					atLeastOneModifierIsPressed = true;
				}
			}

			Point snapPoint;
			if (_isKeyboardResizing)
			{
				snapPoint = GetClosestSnapPoint(desiredThumbPosition, 1, 1);
			}
			else
			{
				snapPoint = GetClosestSnapPoint(desiredThumbPosition);
			}

			// A line uses the rectangle as its bounding box, and dragging an end past the opposite
			// side flips that axis. Dragging TopLeft from left 100, width 50 to X 170 gives a
			// width of 50+(100-170) = -20, so left becomes 150 and width 20.
			if (container.Type == ContainerControl.Types.Line)
			{
				bool isHorizontalFlip = false;
				bool isVerticalFlip = false;
				LineSlopes lineSlope = container.LineSlope;

				if (thumbLocation == ThumbLocations.TopLeft)
				{
					newLeft = snapPoint.X;
					newWidth = width + (left - newLeft);
					if (newWidth < 0)
					{
						isHorizontalFlip = true;
						newLeft = left + width;
						newWidth = -newWidth;
					}
					newTop = snapPoint.Y;
					newHeight = height + (top - newTop);
					if (newHeight < 0)
					{
						isVerticalFlip = true;
						newTop = top + height;
						newHeight = -newHeight;
					}
					// TopLeft and BottomRight give Falling, and TopRight and BottomLeft give
					// Rising, unless exactly one axis flipped, which swaps the result.
					lineSlope = (isHorizontalFlip ^ isVerticalFlip) ? LineSlopes.Rising : LineSlopes.Falling;
				}
				else if (thumbLocation == ThumbLocations.TopRight)
				{
					newWidth = snapPoint.X - newLeft;
					if (newWidth < 0)
					{
						isHorizontalFlip = true;
						newLeft = left + newWidth;
						newWidth = -newWidth;
					}
					newTop = snapPoint.Y;
					newHeight = height + (top - newTop);
					if (newHeight < 0)
					{
						isVerticalFlip = true;
						newTop = top + height;
						newHeight = -newHeight;
					}
					lineSlope = (isHorizontalFlip ^ isVerticalFlip) ? LineSlopes.Falling : LineSlopes.Rising;
				}
				else if (thumbLocation == ThumbLocations.BottomRight)
				{
					newWidth = snapPoint.X - newLeft;
					if (newWidth < 0)
					{
						isHorizontalFlip = true;
						newLeft = left + newWidth;
						newWidth = -newWidth;
					}
					newHeight = snapPoint.Y - newTop;
					if (newHeight < 0)
					{
						isVerticalFlip = true;
						newTop = top + newHeight;
						newHeight = -newHeight;
					}
					lineSlope = (isHorizontalFlip ^ isVerticalFlip) ? LineSlopes.Rising : LineSlopes.Falling;
				}
				else if (thumbLocation == ThumbLocations.BottomLeft)
				{
					newLeft = snapPoint.X;
					newWidth = width + (left - newLeft);
					if (newWidth < 0)
					{
						isHorizontalFlip = true;
						newLeft = left + width;
						newWidth = -newWidth;
					}
					newHeight = snapPoint.Y - newTop;
					if (newHeight < 0)
					{
						isVerticalFlip = true;
						newTop = top + newHeight;
						newHeight = -newHeight;
					}
					lineSlope = (isHorizontalFlip ^ isVerticalFlip) ? LineSlopes.Falling : LineSlopes.Rising;
				}
				// The Right and Bottom thumbs resize a line on one axis without flipping and allow
				// 0, a flat line; lines skip the 10-unit minimum.
				if (thumbLocation == ThumbLocations.Right)
				{
					newWidth = snapPoint.X - newLeft;
					newWidth = Math.Max(newWidth, 0);
				}
				else if (thumbLocation == ThumbLocations.Bottom)
				{
					newHeight = snapPoint.Y - newTop;
					newHeight = Math.Max(newHeight, 0);
				}

				ResizeContainer(container, newWidth.Round(), newHeight.Round(), newTop.Round(), newLeft.Round(), lineSlope);

				return;
			}

			// For other containers, thumbs that move the left or top edge are capped so that the
			// opposite edge stays fixed and the size stays at least 10; thumbs on the right or
			// bottom cap the width or height at 10.
			if (thumbLocation == ThumbLocations.Left)
			{
				newLeft = snapPoint.X;
				newLeft = Math.Min(newLeft, left + width - minWidth);
				newWidth = width + (left - newLeft);
			}
			else if (thumbLocation == ThumbLocations.TopLeft)
			{
				newLeft = snapPoint.X;
				newLeft = Math.Min(newLeft, left + width - minWidth);
				newWidth = width + (left - newLeft);

				newTop = snapPoint.Y;
				newTop = Math.Min(newTop, top + height - minHeight);
				newHeight = height + (top - newTop);

				// Aspect mode builds two candidates, one keeping the new width with a scaled
				// height and one keeping the new height with a scaled width. The candidate whose
				// dragged corner lies closer to the raw, unsnapped cursor wins.
				if (atLeastOneModifierIsPressed)
				{
					// maintain aspect
					double newHeight2 = height * (newWidth / width);
					Point point2 = new Point(newLeft, top + height - newHeight2);

					double newWidth3 = width * (newHeight / height);
					Point point3 = new Point(left + width - newWidth3, newTop);

					Vector vector2 = desiredThumbPosition - point2;
					Vector vector3 = desiredThumbPosition - point3;

					if (vector2.Length < vector3.Length)
					{
						newHeight = newHeight2;
						newTop = top + (height - newHeight);
					}
					else
					{
						newWidth = newWidth3;
						newLeft = left + (width - newWidth);
					}
				}
			}
			else if (thumbLocation == ThumbLocations.Top)
			{
				newTop = snapPoint.Y;
				newTop = Math.Min(newTop, top + height - minHeight);
				newHeight = height + (top - newTop);
			}
			else if (thumbLocation == ThumbLocations.TopRight)
			{
				newWidth = snapPoint.X - newLeft;
				newWidth = Math.Max(newWidth, minWidth);

				newTop = snapPoint.Y;
				newTop = Math.Min(newTop, top + height - minHeight);
				newHeight = height + (top - newTop);

				if (atLeastOneModifierIsPressed)
				{
					// maintain aspect
					double newHeight2 = height * (newWidth / width);
					Point point2 = new Point(newLeft + newWidth, top + height - newHeight2);

					double newWidth3 = width * (newHeight / height);
					Point point3 = new Point(newLeft + newWidth3, newTop);

					Vector vector2 = desiredThumbPosition - point2;
					Vector vector3 = desiredThumbPosition - point3;

					if (vector2.Length < vector3.Length)
					{
						newHeight = newHeight2;
						newTop = top + (height - newHeight);
					}
					else
					{
						newWidth = newWidth3;
					}
				}
			}
			else if (thumbLocation == ThumbLocations.Right)
			{
				newWidth = snapPoint.X - newLeft;
				newWidth = Math.Max(newWidth, minWidth);
			}
			else if (thumbLocation == ThumbLocations.BottomRight)
			{
				newWidth = snapPoint.X - newLeft;
				newWidth = Math.Max(newWidth, minWidth);

				newHeight = snapPoint.Y - newTop;
				newHeight = Math.Max(newHeight, minHeight);

				// BottomRight from 100x50 at (0,0) with the cursor at (200,60): the width-led
				// candidate, 200x100, has its corner 40 away and the height-led one, 120x60, is 80
				// away, so 200x100 is used.
				if (atLeastOneModifierIsPressed)
				{
					// maintain aspect
					double newHeight2 = height * (newWidth / width);
					Point point2 = new Point(newLeft + newWidth, newTop + newHeight2);

					double newWidth3 = width * (newHeight / height);
					Point point3 = new Point(newLeft + newWidth3, newTop + newHeight);

					Vector vector2 = desiredThumbPosition - point2;
					Vector vector3 = desiredThumbPosition - point3;

					if (vector2.Length < vector3.Length)
					{
						newHeight = newHeight2;
					}
					else
					{
						newWidth = newWidth3;
					}
				}
			}
			else if (thumbLocation == ThumbLocations.Bottom)
			{
				newHeight = snapPoint.Y - newTop;
				newHeight = Math.Max(newHeight, minHeight);
			}
			else if (thumbLocation == ThumbLocations.BottomLeft)
			{
				newLeft = snapPoint.X;
				newLeft = Math.Min(newLeft, left + width - minWidth);
				newWidth = width + (left - newLeft);

				newHeight = snapPoint.Y - newTop;
				newHeight = Math.Max(newHeight, minHeight);

				if (atLeastOneModifierIsPressed)
				{
					// maintain aspect
					double newHeight2 = height * (newWidth / width);
					Point point2 = new Point(newLeft, newTop + newHeight2);

					double newWidth3 = width * (newHeight / height);
					Point point3 = new Point(left + width - newWidth3, newTop + newHeight);

					Vector vector2 = desiredThumbPosition - point2;
					Vector vector3 = desiredThumbPosition - point3;

					if (vector2.Length < vector3.Length)
					{
						newHeight = newHeight2;
					}
					else
					{
						newWidth = newWidth3;
						newLeft = left + (width - newWidth);
					}
				}
			}

			// Containers other than lines always get the Falling slope.
			ResizeContainer(container, newWidth.Round(), newHeight.Round(), newTop.Round(), newLeft.Round(), LineSlopes.Falling);
		}

		/// <summary>
		/// Applies the rectangle as deltas from the container's current values and adds each delta
		/// to the undo totals. Because every step measures from the current state, the totals equal
		/// the final rectangle minus the starting one: a width of 100 going to 120 and then to 110
		/// adds 20 and -10, a total of 10.
		/// </summary>
		private void ResizeContainer(ContainerControl container, double newWidth, double newHeight, double newTop, double newLeft, LineSlopes lineSlope = LineSlopes.Falling)
		{
			double widthChange = newWidth.Round() - container.Width;
			double heightChange = newHeight.Round() - container.Height;
			double topChange = newTop.Round() - container.Top;
			double leftChange = newLeft.Round() - container.Left;

			_undoResizeBottomRightOffset.X += widthChange;
			_undoResizeBottomRightOffset.Y += heightChange;

			_undoResizeTopLeftOffset.Y += topChange;
			_undoResizeTopLeftOffset.X += leftChange;

			container.Width += widthChange;
			container.Height += heightChange;
			Canvas.SetTop(container, container.Top + topChange);
			Canvas.SetLeft(container, container.Left + leftChange);
			container.LineSlope = lineSlope;
		}
		#endregion Change position and resize
		#endregion container dragging

		#region Grid / Snapping

		/// <summary>
		/// Stored so that pages created later get the same visibility.
		/// </summary>
		public void ShowGrid(bool show)
		{
			_showGrid = show;
			foreach (PageControl page in _pages)
			{
				page.ShowGrid(show);
			}
		}

		/// <summary>
		/// Non-positive dimensions become 1, and snapping is reapplied so the intervals follow the
		/// new size while snapping is on.
		/// </summary>
		public void SetGridSize(Size size)
		{
			if (size.Width <= 0)
			{
				size.Width = 1;
			}
			if (size.Height <= 0)
			{
				size.Height = 1;
			}

			_gridSize = size;

			SnapToGrid(_snapToGrid);

			foreach (PageControl page in _pages)
			{
				page.SetGridSize(size);
			}
		}

		/// <summary>
		/// When snapping is on, the intervals are the grid size truncated to whole units (8.7 gives
		/// 8); when off they are 1, which only rounds.
		/// </summary>
		public void SnapToGrid(bool snap)
		{
			_snapToGrid = snap;
			if (snap)
			{
				_xSnapInterval = (int)_gridSize.Width;
				_ySnapInterval = (int)_gridSize.Height;
			}
			else
			{
				_xSnapInterval = 1;
				_ySnapInterval = 1;
			}
		}
		#endregion Grid / Snapping

		#region context menu option functions (align/copy/preview/whatever)

		public void SetNavigationMode(NavigationModes navigationMode)
		{
			_navigationMode = navigationMode;
			foreach (ContainerControl container in Containers)
			{
				container.SetNavigationMode(_navigationMode);
			}
		}

		#region Aligning/Resizing

		/// <summary>
		/// Holding Ctrl aligns to the grid instead. Otherwise every selected container except the
		/// primary is moved or resized to match the primary's edge, centre or rendered size, with
		/// centre moves rounded. Without a primary nothing happens.
		/// </summary>
		public void Align(Alignments alignment)
		{
			if (IsCtrlKeyPressed())
			{
				AlignToGrid(alignment);
				return;
			}

			if (_primarySelectedContainer == null)
			{
				return;
			}

			foreach (ContainerControl container in SelectedContainers)
			{
				if (!container.IsPrimarySelected)
				{
					switch (alignment)
					{
						case Alignments.LeftEdge:
							container.Left = _primarySelectedContainer.Left;
							break;
						case Alignments.HorizontalCenter:
							double cX = _primarySelectedContainer.Left + (_primarySelectedContainer.ActualWidth / 2);
							double ccX = container.Left + (container.ActualWidth / 2);
							container.Left += (cX - ccX).Round();
							break;
						case Alignments.RightEdge:
							container.Left = _primarySelectedContainer.Left + _primarySelectedContainer.ActualWidth - container.ActualWidth;
							break;
						case Alignments.TopEdge:
							container.Top = _primarySelectedContainer.Top;
							break;
						case Alignments.VerticalCenter:
							double cY = _primarySelectedContainer.Top + (_primarySelectedContainer.ActualHeight / 2);
							double ccY = container.Top + (container.ActualHeight / 2);
							container.Top += (cY - ccY).Round();
							break;
						case Alignments.BottomEdge:
							container.Top = _primarySelectedContainer.Top + _primarySelectedContainer.ActualHeight - container.ActualHeight;
							break;
						case Alignments.Width:
							container.Width = _primarySelectedContainer.ActualWidth;
							break;
						case Alignments.Height:
							container.Height = _primarySelectedContainer.ActualHeight;
							break;
						case Alignments.Size:
							container.Width = _primarySelectedContainer.ActualWidth;
							container.Height = _primarySelectedContainer.ActualHeight;
							break;
						default:
							break;
					}
				}
			}

			FormIsDirty(true);
		}

		/// <summary>
		/// Needs at least three selected containers. After sorting by centre, the first and last
		/// stay put and each middle one is placed one rounded step after the previous one. Centres
		/// 0, 5, 10 and 100 give a step of 33, so the middle ones move to 33 and 66 and the
		/// rounding remainder stays in the last gap.
		/// </summary>
		public void DistributeCentersHorizontally()
		{
			if (SelectedContainers.Count() < 3)
			{
				return;
			}

			IList<ContainerControl> containers = SelectedContainers
				.OrderBy(container => container.HorizontalCenter)
				.ToList();

			double x = ((containers.Last().HorizontalCenter - containers.First().HorizontalCenter) / (containers.Count() - 1)).Round();

			for (int i = 1; i < containers.Count() - 1; i++)
			{
				containers[i].HorizontalCenter = containers[i - 1].HorizontalCenter + x;
			}

			FormIsDirty(true);
		}

		/// <summary>
		/// Same as DistributeCentersHorizontally, on vertical centres.
		/// </summary>
		public void DistributeCentersVertically()
		{
			if (SelectedContainers.Count() < 3)
			{
				return;
			}

			IList<ContainerControl> containers = SelectedContainers
				.OrderBy(container => container.VerticalCenter)
				.ToList();

			double y = ((containers.Last().VerticalCenter - containers.First().VerticalCenter) / (containers.Count() - 1)).Round();

			for (int i = 1; i < containers.Count() - 1; i++)
			{
				containers[i].VerticalCenter = containers[i - 1].VerticalCenter + y;
			}

			FormIsDirty(true);
		}

		/// <summary>
		/// Snaps each selected container to the grid, including the primary, and does nothing
		/// without a primary. Left and Top move that edge; Right and Bottom resize so that the edge
		/// lands on a snap point. Width, Height and Size pass the size value through the coordinate
		/// snap functions, including their clamping.
		/// </summary>
		public void AlignToGrid(Alignments alignment)
		{
			if (_primarySelectedContainer == null)
			{
				return;
			}

			foreach (ContainerControl container in SelectedContainers)
			{
				switch (alignment)
				{
					case Alignments.LeftEdge:
						container.Left = GetClosestSnapX(container.Left);
						break;
					case Alignments.RightEdge:
						container.Width += GetClosestSnapX(container.Left + container.Width) - (container.Left + container.Width);
						break;
					case Alignments.TopEdge:
						container.Top = GetClosestSnapY(container.Top);
						break;
					case Alignments.BottomEdge:
						container.Height += GetClosestSnapY(container.Top + container.Height) - (container.Top + container.Height);
						break;
					case Alignments.Width:
						container.Width = GetClosestSnapX(container.Width);
						break;
					case Alignments.Height:
						container.Height = GetClosestSnapY(container.Height);
						break;
					case Alignments.Size:
						container.TopLeft = GetClosestSnapPoint(container.TopLeft);
						container.Width = GetClosestSnapX(container.Width);
						container.Height = GetClosestSnapY(container.Height);
						break;
				}

				FormIsDirty(true);
			}
		}
		#endregion Aligning/Resizing

		#region Copy/Paste
		/// <summary>
		/// Serializes the selected containers' info objects to JSON with type names on every
		/// object, so each concrete info type comes back as itself on paste; failures are logged
		/// rather than thrown.
		/// </summary>
		public void Copy()
		{
			try
			{
				List<Telranor.Forms.Info.Control> containerInfos = new List<Telranor.Forms.Info.Control>();
				foreach (ContainerControl container in SelectedContainers)
				{
					Telranor.Forms.Info.Control containerInfo = Telranor.Forms.Info.Control.CreateFromContainer(container);
					if (containerInfo != null)
					{
						containerInfo.ReadFromControl(container);
						containerInfos.Add(containerInfo);
					}
				}

				JsonSerializerSettings settings = new JsonSerializerSettings
				{
					TypeNameHandling = TypeNameHandling.All
				};

				System.Windows.Clipboard.SetText(JsonConvert.SerializeObject(containerInfos, settings));
			}
			catch (Exception exception)
			{
				_logger.Error<Exception>("Error copying controls to clipboard!", exception);
			}
		}

		/// <summary>
		/// Pastes only when every $type in the clipboard text passes ContainsOnlyFormInfoTypes.
		/// Each container is offset one grid cell from its copied position, given a free name,
		/// added and selected as secondary. Errors, including malformed JSON, are logged.
		/// </summary>
		public void Paste()
		{
			try
			{
				JsonSerializerSettings settings = new JsonSerializerSettings
				{
					TypeNameHandling = TypeNameHandling.All
				};

				string clipboardText = System.Windows.Clipboard.GetText();
				if (!ContainsOnlyFormInfoTypes(clipboardText))
				{
					_logger.Error("Clipboard content is not a list of form controls!");
					return;
				}

				List<Telranor.Forms.Info.Control> containerInfos = JsonConvert.DeserializeObject<List<Telranor.Forms.Info.Control>>(clipboardText, settings);

				DeselectAllContainers();
				// The pasted containers are undone together, as one step.
				_batchInsertCommand = new BatchCommand();
				foreach (Telranor.Forms.Info.Control containerInfo in containerInfos)
				{
					ContainerControl container = _containerFactory.CreateContainer(containerInfo);
					// With an 8x8 grid, a container copied at (40,100) pastes at (48,108); pasting
					// the same clipboard again lands on the same spot.
					container.Top += _gridSize.Height;
					container.Left += _gridSize.Width;

					AssignUniqueName(container, container.FieldName);

					AddContainer(container);
					SecondarySelectContainer(container);
				}
				_undoManager.AddCommand(_batchInsertCommand);
				_batchInsertCommand = null;
			}
			catch (Exception exception)
			{
				_logger.Error<Exception>("Error pasting controls from clipboard!", exception);
			}
		}

		/// <summary>
		/// Streams through the JSON tokens and requires every $type property to be followed by a
		/// string that resolves to an allowed type. Text with no $type at all passes, and malformed
		/// JSON makes the reader throw.
		/// </summary>
		private static bool ContainsOnlyFormInfoTypes(string json)
		{
			using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json)))
			{
				while (reader.Read())
				{
					if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "$type")
					{
						if (!reader.Read() || reader.TokenType != JsonToken.String || !IsFormInfoType(ResolveLoadedType((string)reader.Value)))
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Resolves assembly-qualified names only against assemblies already loaded in the app
		/// domain, matched by simple name; unknown names give null because throwOnError is false.
		/// </summary>
		private static Type ResolveLoadedType(string typeName)
		{
			return Type.GetType(typeName,
				assemblyName => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName.Name),
				null,
				false);
		}

		/// <summary>
		/// Allows types from the info assembly or this one, any value type and string. Arrays are
		/// judged by their element type, and generic types from the assembly that defines object,
		/// such as List&lt;T&gt;, only when every type argument is allowed. Null is rejected.
		/// </summary>
		private static bool IsFormInfoType(Type type)
		{
			if (type == null)
			{
				return false;
			}
			if (type.IsArray)
			{
				return IsFormInfoType(type.GetElementType());
			}
			if (type.IsGenericType && type.Assembly == typeof(object).Assembly)
			{
				return type.GetGenericArguments().All(IsFormInfoType);
			}
			return type.Assembly == typeof(Telranor.Forms.Info.Control).Assembly
				|| type.Assembly == typeof(FormControl).Assembly
				|| type.IsValueType
				|| type == typeof(string);
		}
		#endregion Copy/Paste
		#endregion context menu option functions (align/copy/preview/whatever)

		#region Properties

		public int OriginalGdFormVersion { get; set; }
		
		#region TemplateGuid

		/// <summary>
		/// Created on the first request and then kept, so a form gets a GUID the first time one is
		/// read.
		/// </summary>
		public Guid GetTemplateGuid()
		{
			if (!_templateGuid.HasValue)
			{
				this.SetTemplateGuid(Guid.NewGuid());
			}
			return _templateGuid.Value;
		}

		public void SetTemplateGuid(Guid guid)
		{
			_templateGuid = guid;
		}
		#endregion TemplateGuid

		#region DataGuid
		/// <summary>
		/// Unlike the template GUID, an explicitly set empty GUID is also replaced by a new one.
		/// </summary>
		public Guid GetDataGuid()
		{
			if (!_dataGuid.HasValue || _dataGuid == Guid.Empty)
			{
				this.SetDataGuid(Guid.NewGuid());
			}
			return _dataGuid.Value;
		}

		public void SetDataGuid(Guid guid)
		{
			_dataGuid = guid;
		}
		#endregion DataGuid

		#region KeyValueString
		public string GetKeyValueString()
		{
			return _keyValueString;
		}

		/// <summary>
		/// Also parses the string into the expression service's key-value dictionary.
		/// </summary>
		public void SetKeyValueString(string keyValueString)
		{
			_keyValueString = keyValueString;
			ExpressionService.KeyValues = keyValueString.StringToDictionary();
		}
		#endregion KeyValueString

		#region Save Events

		private List<SaveEvent> _saveEvents = new List<SaveEvent>();

		public List<SaveEvent> GetSaveEvents()
		{
			return _saveEvents;
		}

		/// <summary>
		/// Appends to the existing list instead of replacing it and applies each event to this
		/// control as it is added; call ClearSaveEvents first to replace the list.
		/// </summary>
		public void SetSaveEvents(List<SaveEvent> saveEvents)
		{
			foreach (SaveEvent saveEvent in saveEvents)
			{
				_saveEvents.Add(saveEvent);
				saveEvent.ApplyToControl(this);
			}
		}

		public void ClearSaveEvents()
		{
			_saveEvents.Clear();
		}
		#endregion Save Events

		#region FormName
		public string GetFormName()
		{
			return _formName;
		}

		/// <summary>
		/// Setting the name marks the form dirty, but ClearFormName does not.
		/// </summary>
		public void SetFormName(string name)
		{
			_formName = name;
			FormIsDirty(true);
		}

		public void ClearFormName()
		{
			_formName = "";
		}
		#endregion FormName

		#region DateTimeCreated
		/// <summary>
		/// Stamped with local time on the first read if no value was set.
		/// </summary>
		public DateTime GetDateTimeCreated()
		{
			if (!_dateTimeCreated.HasValue)
			{
				this.SetDateTimeCreated(DateTime.Now);
			}
			return _dateTimeCreated.Value;
		}

		public void SetDateTimeCreated(DateTime dateTime)
		{
			_dateTimeCreated = dateTime;
		}
		#endregion DateTimeCreated

		#region TemplateRevision

		/// <summary>
		/// Neither incrementing nor setting the revision marks the form dirty.
		/// </summary>
		public void IncrementTemplateRevision()
		{
			_templateRevision++;
		}

		public int GetTemplateRevision()
		{
			return this._templateRevision;
		}

		public void SetTemplateRevision(int revision)
		{
			_templateRevision = revision;
		}
		#endregion TemplateRevision

		#region Author
		public string GetAuthor()
		{
			return _author;
		}

		public void SetAuthor(string author)
		{
			_author = author;
			FormIsDirty(true);
		}
		#endregion Author

		#region Save/Load

		/// <summary>
		/// Builds one info object per page containing the containers located on it, storing
		/// container tops relative to the page top. A container at canvas top 1050 on the second
		/// default page (top 1013) is saved at 37.
		/// </summary>
		public List<Telranor.Forms.Info.Page> GetPages()
		{
			List<Telranor.Forms.Info.Page> pageInfos = new List<Telranor.Forms.Info.Page>();

			foreach (PageControl page in Pages)
			{
				Telranor.Forms.Info.Page pageInfo = new Telranor.Forms.Info.Page();
				pageInfo.Controls = new List<Telranor.Forms.Info.Control>();
				pageInfo.ReadFromControl(page);
				pageInfos.Add(pageInfo);

				List<ContainerControl> containers = GetContainersLocatedOnPage(page);
				foreach (ContainerControl container in containers)
				{
					Telranor.Forms.Info.Control containerInfo = Telranor.Forms.Info.Control.CreateFromContainer(container);
					if (containerInfo != null)
					{
						containerInfo.ReadFromControl(container);
						containerInfo.Position.Top -= page.Top;
						pageInfo.Controls.Add(containerInfo);
					}
				}
			}

			return pageInfos;
		}

		/// <summary>
		/// Replaces all pages. The existing pages and the containers on them are deleted, then each
		/// page is added and its containers are created, with page-relative tops turned back into
		/// canvas tops. Page deletions and additions go into the undo history, but container
		/// additions don't, since no insert batch is open; containers the factory can't build are
		/// skipped.
		/// </summary>
		public void SetPages(List<Telranor.Forms.Info.Page> pageInfos)
		{
			DeleteAllPages();

			foreach (Telranor.Forms.Info.Page pageInfo in pageInfos)
			{
				PageControl page = AddPage(new Size(pageInfo.Width, pageInfo.Height));

				foreach (Telranor.Forms.Info.Control containerInfo in pageInfo.Controls)
				{
					ContainerControl container = _containerFactory.CreateContainer(containerInfo);
					if (container != null)
					{

						// These handlers come in addition to the dirty handler that AddContainer
						// subscribes.
						container.OnContainerIsDirty += new IsDirtyHandler(containerControl_OnContainerIsDirty);
						container.OnContaierGotFocus += new ContainerHandler(containerControl_OnContaierGotFocus);
						container.Top += page.Top;
						AddContainer(container);
					}
				}
			}
		}

		private void containerControl_OnContainerIsDirty(bool isDirty)
		{
			FormIsDirty(isDirty);
		}

		public event ContainerHandler OnContainerGotFocus;

		void containerControl_OnContaierGotFocus(ContainerControl container)
		{
			if (OnContainerGotFocus != null)
			{
				OnContainerGotFocus(container);
			}
		}
		#endregion Save/Load
		#endregion Properties

		#region Misc / Whatever Fix

		/// <summary>
		/// Passes the lock state to every container.
		/// </summary>
		public void LockEditing(bool lockEditing)
		{
			foreach (ContainerControl container in Containers)
			{
				container.LockEditing(lockEditing);
			}
		}

		/// <summary>
		/// For each edit box that has a format but no text, reads the format's populate trigger
		/// and, when it matches populateReason, fills the text from the parsed format. Being async
		/// void, the method can't be awaited by its caller; containers are filled one after another
		/// as each parse completes, with a new parser for each qualifying edit box.
		/// </summary>
		public async void FillOutFormatFields(PopulateTrigger populateReason)
		{
			foreach (ContainerControl container in Containers)
			{
				if (container.Type == ContainerControl.Types.EditBox &&
					!string.IsNullOrEmpty(container.Format) &&
					string.IsNullOrWhiteSpace(container.Text))
				{
					// The parser gets a sequence store backed by sequences.xml in the data
					// directory, the system clock, machine information and the template GUID,
					// which GetTemplateGuid creates here if the form has none yet.
					string gId = Conversion.GuidToString(GetTemplateGuid());
					Parser parser = new Parser(new SequencerFactory(new XmlRepository(System.IO.Path.Combine(Paths.GetDataDirectory(), "sequences.xml"))), new SystemClock(), new PcInfo(), gId);
					PopulateTrigger populateFieldTriggerType = parser.ParsePopulateTrigger(container.Format);
					if (populateReason == populateFieldTriggerType)
					{
						container.Text = await parser.Parse(container.Format, true);
					}
				}
			}
		}
        #endregion Misc / Whatever Fix
	}
}
