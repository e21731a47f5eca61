using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Win32;
using Telranor.Forms.KeyValuePairViewer;

namespace Telranor.Forms
{
	/// <summary>
	/// The start window: the palette, the form and the property panel, joined together, with the
	/// menu commands that a user reaches.
	/// </summary>
	public partial class MainBuilderWindow : Window
	{
		private const string TITLE = "Form Builder";
		private const string FILE_FILTER = "Form designs (*.xml)|*.xml|All files (*.*)|*.*";

		private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

		private string _filePath;
		private bool _isDirty;

		private bool _isKeyboardDragging;
		private bool _isKeyboardResizing;

		public MainBuilderWindow()
		{
			InitializeComponent();

			_formControl.OnPreviewSelectionStateChanged += _propertyControl.OnPreviewSelectionStateChanged;
			_formControl.OnSelectionStateChanged += _propertyControl.OnSelectionStateChanged;
			_formControl.OnDeletedContainer += _propertyControl.OnDeletedContainer;
			_formControl.OnDraggedContainer += _propertyControl.OnDraggedContainer;
			_formControl.OnResizedContainer += _propertyControl.OnResizedContainer;
			_formControl.OnFormIsDirty += _formControl_OnFormIsDirty;

			_propertyControl.OnAddUndoCommand += _propertyControl_OnAddUndoCommand;
			_propertyControl.OnApplyNameProperty += _propertyControl_OnApplyNameProperty;
			_propertyControl.OnHorizontalTextAlignmentChanged += _propertyControl_OnHorizontalTextAlignmentChanged;
			_propertyControl.OnVerticalTextAlignmentChanged += _propertyControl_OnVerticalTextAlignmentChanged;

			// The grid size comes before anything snaps to it.
			_formControl.SetGridSize(new Size(8, 8));
			_formControl.ShowGrid(_showGridMenuItem.IsChecked);
			_formControl.SnapToGrid(_snapToGridMenuItem.IsChecked);
			NewForm();
		}

		#region Joins

		/// <summary>
		/// The title names the file, and a star marks unsaved changes.
		/// </summary>
		private void _formControl_OnFormIsDirty(bool isDirty)
		{
			_isDirty = isDirty;
			Title = TITLE + " - " + (_filePath == null ? "Untitled" : System.IO.Path.GetFileName(_filePath)) + (isDirty ? " *" : "");
		}

		/// <summary>
		/// The panel moves and resizes containers itself and hands on the undo step, so the form
		/// has changed when the step holds a change.
		/// </summary>
		private void _propertyControl_OnAddUndoCommand(Undo.ICommand command)
		{
			_formControl._undoManager.AddCommand(command);
			if (command.Count > 0)
			{
				_formControl_OnFormIsDirty(true);
			}
		}

		/// <summary>
		/// The container's own name counts as free, so applying the same text again keeps it.
		/// </summary>
		private void _propertyControl_OnApplyNameProperty(ContainerControl container, string name)
		{
			string fieldName = _formControl.GetUniqueContainerName(name, container);
			if (fieldName != container.FieldName)
			{
				container.FieldName = fieldName;
			}
		}

		private void _propertyControl_OnHorizontalTextAlignmentChanged(HorizontalAlignment alignment)
		{
			foreach (RadioButton button in new[] { _alignLeftButton, _alignCenterButton, _alignRightButton })
			{
				button.IsChecked = (HorizontalAlignment)button.Tag == alignment;
			}
		}

		private void _propertyControl_OnVerticalTextAlignmentChanged(VerticalAlignment alignment)
		{
			foreach (RadioButton button in new[] { _alignTopButton, _alignMiddleButton, _alignBottomButton })
			{
				button.IsChecked = (VerticalAlignment)button.Tag == alignment;
			}
		}

		private void _horizontalAlignmentButton_Click(object sender, RoutedEventArgs e)
		{
			_propertyControl.AlignText((HorizontalAlignment)((FrameworkElement)sender).Tag);
		}

		private void _verticalAlignmentButton_Click(object sender, RoutedEventArgs e)
		{
			_propertyControl.AlignText((VerticalAlignment)((FrameworkElement)sender).Tag);
		}

		/// <summary>
		/// The form's containers take no focus, so the view around them does: the panel's box is
		/// left (and applies its value), and the Edit commands and keys act on the form.
		/// </summary>
		private void _formControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			_formScrollViewer.Focus();
		}

		#endregion Joins

		#region File

		/// <summary>
		/// One blank page and new form attributes, with an empty undo history.
		/// </summary>
		private void NewForm()
		{
			_formControl.DeleteAllPages();
			_formControl.AddPage();
			_formControl.SetFormName(Info.Defaults.FORM_NAME);
			_formControl.SetTemplateGuid(Guid.NewGuid());
			_formControl.SetTemplateRevision(Info.Defaults.TEMPLATE_REVISION);
			_formControl.SetAuthor("");
			_formControl.SetDateTimeCreated(DateTime.Now);
			_formControl._undoManager.Reset();
			_filePath = null;
			_formControl_OnFormIsDirty(false);
		}

		/// <summary>
		/// Asks whether to save unsaved changes first; false when the user cancels.
		/// </summary>
		private bool ConfirmSaveChanges()
		{
			if (!_isDirty)
			{
				return true;
			}
			switch (MessageBox.Show(this, "Save changes to the form?", TITLE, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
			{
				case MessageBoxResult.Yes:
					return Save();
				case MessageBoxResult.No:
					return true;
				default:
					return false;
			}
		}

		private bool Save()
		{
			return _filePath == null ? SaveAs() : SaveTo(_filePath);
		}

		private bool SaveAs()
		{
			SaveFileDialog dialog = new SaveFileDialog { Filter = FILE_FILTER, FileName = _formControl.GetFormName() };
			return dialog.ShowDialog(this) == true && SaveTo(dialog.FileName);
		}

		/// <summary>
		/// A save after changes raises the template revision once.
		/// </summary>
		private bool SaveTo(string path)
		{
			try
			{
				if (_isDirty)
				{
					_formControl.IncrementTemplateRevision();
				}
				Info.Design design = new Info.Design();
				design.ReadFromControl(_formControl);
				design.Save(path);
			}
			catch (Exception exception)
			{
				_logger.Error(exception, "Error saving " + path);
				MessageBox.Show(this, "The form could not be saved: " + exception.Message, TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}
			_filePath = path;
			_formControl_OnFormIsDirty(false);
			return true;
		}

		private void New_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (ConfirmSaveChanges())
			{
				NewForm();
			}
		}

		private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog { Filter = FILE_FILTER };
			if (!ConfirmSaveChanges() || dialog.ShowDialog(this) != true)
			{
				return;
			}
			try
			{
				Info.Design.Load(dialog.FileName).ApplyToControl(_formControl);
			}
			catch (Exception exception)
			{
				_logger.Error(exception, "Error opening " + dialog.FileName);
				MessageBox.Show(this, "The form could not be opened: " + exception.Message, TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				// The form may be half replaced, so a save must not write over the file open before.
				_filePath = null;
				_formControl_OnFormIsDirty(_isDirty);
				return;
			}
			_filePath = dialog.FileName;
			_formControl_OnFormIsDirty(false);
		}

		private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Save();
		}

		private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			SaveAs();
		}

		private void _exitMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			e.Cancel = !ConfirmSaveChanges();
		}

		#endregion File

		#region Edit

		private void Undo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _formControl._undoManager.IsUndoAvailable();
		}

		private void Undo_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			_formControl._undoManager.Undo();
			DeselectRemovedContainers();
			_formControl_OnFormIsDirty(true);
		}

		private void Redo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _formControl._undoManager.IsRedoAvailable();
		}

		private void Redo_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			_formControl._undoManager.Redo();
			DeselectRemovedContainers();
			_formControl_OnFormIsDirty(true);
		}

		/// <summary>
		/// Undo and redo can take selected containers off the form; as after a delete, the panel
		/// lets them go, and they come back unselected.
		/// </summary>
		private void DeselectRemovedContainers()
		{
			foreach (ContainerControl container in _propertyControl._selectedContainers.Where(c => c.Parent == null).ToList())
			{
				container.SelectionState = SelectionStates.Unselected;
				_propertyControl.OnDeletedContainer(container);
			}
		}

		private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			_formControl.Copy();
		}

		private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			_formControl.Paste();
		}

		private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			_formControl.DeleteSelectedContainers();
		}

		private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			_formControl.SelectAllContainers();
		}

		#endregion Edit

		#region Arrange

		/// <summary>
		/// With Ctrl held, FormControl aligns to the grid instead.
		/// </summary>
		private void _alignMenuItem_Click(object sender, RoutedEventArgs e)
		{
			_formControl.Align((Alignments)((MenuItem)sender).Tag);
		}

		private void _distributeHorizontallyMenuItem_Click(object sender, RoutedEventArgs e)
		{
			_formControl.DistributeCentersHorizontally();
		}

		private void _distributeVerticallyMenuItem_Click(object sender, RoutedEventArgs e)
		{
			_formControl.DistributeCentersVertically();
		}

		private void _bringToFrontMenuItem_Click(object sender, RoutedEventArgs e)
		{
			_formControl.BringSelectedContainersToFront();
		}

		private void _sendToBackMenuItem_Click(object sender, RoutedEventArgs e)
		{
			_formControl.SendSelectedContainersToBack();
		}

		#endregion Arrange

		#region Page

		private void _addPageMenuItem_Click(object sender, RoutedEventArgs e)
		{
			_formControl.AddPage();
		}

		private void _deletePageMenuItem_Click(object sender, RoutedEventArgs e)
		{
			SelectPageToDeleteWindow window = new SelectPageToDeleteWindow { Owner = this, PageCount = _formControl.Pages.Count };
			if (window.ShowDialog() == true)
			{
				_formControl.DeletePage(window.PageToDeleteIndex);
			}
		}

		#endregion Page

		#region View

		private void _showGridMenuItem_Click(object sender, RoutedEventArgs e)
		{
			_formControl.ShowGrid(_showGridMenuItem.IsChecked);
		}

		private void _snapToGridMenuItem_Click(object sender, RoutedEventArgs e)
		{
			_formControl.SnapToGrid(_snapToGridMenuItem.IsChecked);
		}

		private void _keyValuePairsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			new KeyValuePairViewerWindow(_formControl.Containers) { Owner = this }.ShowDialog();
		}

		/// <summary>
		/// Not modal, so that the preview follows the containers as they move.
		/// </summary>
		private void _mobilePreviewMenuItem_Click(object sender, RoutedEventArgs e)
		{
			new Mobile.MobilePreviewWindow(_formControl) { Owner = this }.Show();
		}

		#endregion View

		#region Tools

		private void _tabOrderMenuItem_Click(object sender, RoutedEventArgs e)
		{
			new TabOrderWindow(_formControl.Containers) { Owner = this }.ShowDialog();
		}

		private void _formPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			FormPropertiesWindow window = new FormPropertiesWindow { Owner = this, FormName = _formControl.GetFormName() };
			if (window.ShowDialog() == true)
			{
				_formControl.SetFormName(window.FormName);
			}
		}

		private void _settingsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			new SettingsWindow { Owner = this }.ShowDialog();
		}

		#endregion Tools

		#region Keyboard

		/// <summary>
		/// The arrow keys move the selection by one pixel, and with Shift resize the primary
		/// selection. Keys typed into the property panel or an open menu stay there.
		/// </summary>
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			Vector offset = ArrowKeyOffset(e.Key);
			if (offset.Length == 0 || _propertyControl.IsKeyboardFocusWithin || Keyboard.FocusedElement is TextBoxBase || Keyboard.FocusedElement is MenuItem || Keyboard.FocusedElement is MenuBase || !_formControl.SelectedContainers.Any(c => c.IsPrimarySelected))
			{
				return;
			}

			if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
			{
				if (!_isKeyboardResizing)
				{
					_isKeyboardResizing = true;
					_formControl.StartKeyboardResizing();
				}
				_formControl.KeyboardResize(ArrowKeyDirection(e.Key), (int)(offset.X + offset.Y));
			}
			else
			{
				// A held key repeats; the whole move is one undo step.
				if (!_isKeyboardDragging)
				{
					_isKeyboardDragging = true;
					_formControl.StartKeyboardDragging();
				}
				_formControl.DragSelectedContainers(offset);
			}
			e.Handled = true;
		}

		private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (ArrowKeyOffset(e.Key).Length == 0)
			{
				return;
			}
			if (_isKeyboardDragging)
			{
				_isKeyboardDragging = false;
				_formControl.StopKeyboardDragging();
			}
			if (_isKeyboardResizing)
			{
				_isKeyboardResizing = false;
				_formControl.StopKeyboardResizing();
			}
		}

		private static Vector ArrowKeyOffset(Key key)
		{
			switch (key)
			{
				case Key.Left:
					return new Vector(-1, 0);
				case Key.Right:
					return new Vector(1, 0);
				case Key.Up:
					return new Vector(0, -1);
				case Key.Down:
					return new Vector(0, 1);
				default:
					return new Vector(0, 0);
			}
		}

		private static Directions ArrowKeyDirection(Key key)
		{
			switch (key)
			{
				case Key.Left:
					return Directions.Left;
				case Key.Up:
					return Directions.Up;
				case Key.Right:
					return Directions.Right;
				default:
					return Directions.Down;
			}
		}

		#endregion Keyboard
	}
}
