/*
 * Builds the form's container controls. Each Create...Container makes a ContainerControl bound to
 * the factory's FormControl, sets its Type, default size and flags, and puts one WPF element from
 * a matching Create...Element helper into its content border. CreateContainer dispatches on either
 * a container type or a stored control description, and applies the description only after a
 * container exists. Text and edit boxes share a TextChanged handler that trims text to the box
 * height, using line heights cached per TextBox. List boxes get key and focus handlers that move
 * keyboard focus between items while keeping the selection, and toggle selection with Space or
 * Return.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranor.Forms
{
	internal class ContainerFactory
	{
		/// <summary>
		/// Passed to every ContainerControl this factory creates; it is null when the factory is
		/// built with no argument.
		/// </summary>
		private readonly FormControl _formControl;

		/// <summary>
		/// Hands this factory to the new group; the group is returned only when its
		/// CreateContainers call returns true, otherwise null.
		/// </summary>
		public ContainerGroup CreateContainerGroup(ContainerControl.Types type)
		{
			ContainerGroup containerGroup = new ContainerGroup(this);
			if (containerGroup.CreateContainers(type))
				return containerGroup;
			else
				return null;
		}

		/// <summary>
		/// Keyed by TextBox instance. Each box is measured on its first TextChanged and nothing
		/// here removes it, so a later font change keeps the first measured height.
		/// </summary>
		private Dictionary<TextBox, double> _cachedLineHeights = new Dictionary<TextBox, double>();

		public ContainerFactory(FormControl formControl = null)
		{
			_formControl = formControl;
		}

		/// <summary>
		/// Builds a container with default contents for the given type. A type with no case here,
		/// such as the group types, leaves the result null.
		/// </summary>
		public ContainerControl CreateContainer(ContainerControl.Types type)
		{
			ContainerControl container = null;
			switch (type)
			{
				case ContainerControl.Types.CheckBox:
					container = CreateCheckBoxContainer();
					break;
				case ContainerControl.Types.ComboBox:
					container = CreateComboBoxContainer();
					break;
				case ContainerControl.Types.DateTimePicker:
					container = CreateDateTimePickerContainer();
					break;
				case ContainerControl.Types.EditBox:
					container = CreateEditBoxContainer();
					break;
				case ContainerControl.Types.Image:
					container = CreateImageContainer();
					break;
				case ContainerControl.Types.Label:
					container = CreateLabelContainer();
					break;
				case ContainerControl.Types.Line:
					container = CreateLineContainer();
					break;
				case ContainerControl.Types.ListBox:
					container = CreateListBoxContainer();
					break;
				case ContainerControl.Types.RadioButton:
					container = CreateRadioButtonContainer();
					break;
				case ContainerControl.Types.Rectangle:
					container = CreateRectangleContainer();
					break;
				case ContainerControl.Types.TextBox:
					container = CreateTextBoxContainer();
					break;
			}

			return container;
		}

		/// <summary>
		/// Same mapping, keyed by the description's own type enum. ApplyToControl runs only when a
		/// container was built, so an unmatched type returns null and the description is only read.
		/// </summary>
		public ContainerControl CreateContainer(Info.Control controlInfo)
		{
			ContainerControl container = null;
			switch (controlInfo.Type)
			{
				case Info.Control.Types.CheckBox:
					container = CreateCheckBoxContainer();
					break;
				case Info.Control.Types.ComboBox:
					container = CreateComboBoxContainer();
					break;
				case Info.Control.Types.DateTimePicker:
					container = CreateDateTimePickerContainer();
					break;
				case Info.Control.Types.EditBox:
					container = CreateEditBoxContainer();
					break;
				case Info.Control.Types.Image:
					container = CreateImageContainer();
					break;
				case Info.Control.Types.Label:
					container = CreateLabelContainer();
					break;
				case Info.Control.Types.Line:
					container = CreateLineContainer();
					break;
				case Info.Control.Types.ListBox:
					container = CreateListBoxContainer();
					break;
				case Info.Control.Types.RadioButton:
					container = CreateRadioButtonContainer();
					break;
				case Info.Control.Types.Rectangle:
					container = CreateRectangleContainer();
					break;
				case Info.Control.Types.TextBox:
					container = CreateTextBoxContainer();
					break;
			}

			if (container != null)
			{
				controlInfo.ApplyToControl(container);
			}

			return container;
		}

		/// <summary>
		/// Default 72x24 resizable container; the border flag keeps ContainerControl's default
		/// rather than being set as in edit boxes.
		/// </summary>
		public ContainerControl CreateCheckBoxContainer(string text = "Item")
		{
			ContainerControl container = new ContainerControl(_formControl) { Type = ContainerControl.Types.CheckBox };

			CheckBox checkBox = CreateCheckBoxElement(text);
			checkBox.VerticalAlignment = System.Windows.VerticalAlignment.Center;

			container.Width = 72;
			container.Height = 24;
			container.IsResizable = true;
			// The content border's Child is where the visible element sits; assigning it replaces
			// any previous child.
			container._contentBorder.Child = checkBox;

			return container;
		}

		/// <summary>
		/// Items and index pass through to the element; with null items the index is ignored and
		/// nothing is selected.
		/// </summary>
		public ContainerControl CreateComboBoxContainer(List<string> items = null, int selectedIndex = -1)
		{
			ContainerControl container = new ContainerControl(_formControl) { Type = ContainerControl.Types.ComboBox };

			ComboBox comboBox = CreateComboBoxElement(items, selectedIndex);

			container.Width = 96;
			container.Height = 24;
			container.IsResizable = true;
			container._contentBorder.Child = comboBox;

			return container;
		}

		/// <summary>
		/// Xceed toolkit picker with a fixed custom format, 198x24 by default with the border
		/// shown.
		/// </summary>
		public ContainerControl CreateDateTimePickerContainer()
		{
			ContainerControl container = new ContainerControl(_formControl) { Type = ContainerControl.Types.DateTimePicker };

			Xceed.Wpf.Toolkit.DateTimePicker dateTimePicker = CreateDateTimePickerElement();

			container.Width = 198;
			container.Height = 24;
			container.IsBorderVisible = true;
			container.IsResizable = true;
			container._contentBorder.Child = dateTimePicker;

			return container;
		}

		/// <summary>
		/// Starts empty and vertically centred, wraps and accepts returns. The trimming handler
		/// keeps the text within the box height, so at the default 24 the box holds as many lines
		/// as fit in 24 units of the measured line height.
		/// </summary>
		public ContainerControl CreateEditBoxContainer()
		{
			ContainerControl container = new ContainerControl(_formControl) { Type = ContainerControl.Types.EditBox };

			TextBox textBox = CreateTextBoxElement("", System.Windows.VerticalAlignment.Center);
			textBox.TextChanged += TextBoxTextChanged;
			textBox.TextWrapping = System.Windows.TextWrapping.Wrap;
			textBox.AcceptsReturn = true;

			container.Width = 96;
			container.Height = 24;
			container.IsBorderVisible = true;
			container.IsResizable = true;
			container._contentBorder.Child = textBox;

			return container;
		}

		/// <summary>
		/// Trims characters from the end until the wrapped text fits the box height. With
		/// ActualHeight 96 and a line height of 16, six lines fit, so typing into a seventh line
		/// removes trailing characters. Assigning Text raises TextChanged again, so this handler
		/// re-enters while trimming. LineCount is -1 before layout, and then nothing is trimmed.
		/// Trimming stops at an empty box, which still counts one line in a box too low for one.
		/// </summary>
		void TextBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox textBox = sender as TextBox;
			if (textBox == null)
			{
				return;
			}

			double lineHeight = GetCachedTextLineHeight(textBox);

			// Truncating division: ActualHeight 40 with a line height of 16 gives 2 lines, not
			// 2.5.
			int visibleLines = (int)(textBox.ActualHeight / lineHeight);
			if (visibleLines < 0)
			{
				visibleLines = 0;
			}

			//Note: Newlines count towards the textbox text length.
			while (textBox.LineCount > visibleLines && textBox.Text.Length > 0)
			{
				//Remove the last character until the textbox fits.
				if (textBox.Text.Length > 0)
				{
					textBox.Text = textBox.Text.Remove(textBox.Text.Length - 1, 1);
				}

				//Move the caret to the end of the textbox.
				if (textBox.Text.Length > 0)
				{
					// Puts the caret after the last remaining character so typing continues at the
					// end of what was kept.
					textBox.CaretIndex = textBox.Text.Length;
				}
			}
		}

		/// <summary>
		/// Takes the height of one line as the height of a single formatted character in the box's
		/// own family, style, weight, stretch and size.
		/// </summary>
		double GetTextLineHeight(TextBox textBox)
		{
			System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(
																"a",
																System.Globalization.CultureInfo.CurrentUICulture,
																FlowDirection.LeftToRight,
																new System.Windows.Media.Typeface(textBox.FontFamily,
																						textBox.FontStyle,
																						textBox.FontWeight,
																						textBox.FontStretch),
																textBox.FontSize,
																System.Windows.Media.Brushes.Black);
			return formattedText.Height;
		}

		/// <summary>
		/// Measures a box only on first use and then serves the stored value.
		/// </summary>
		double GetCachedTextLineHeight(TextBox textBox)
		{
			if (!_cachedLineHeights.ContainsKey(textBox))
			{
				double textLineHeight = GetTextLineHeight(textBox);
				_cachedLineHeights.Add(textBox, textLineHeight);
			}

			return _cachedLineHeights[textBox];
		}

		/// <summary>
		/// 96x96 resizable container with no border, holding a placeholder picture.
		/// </summary>
		public ContainerControl CreateImageContainer()
		{
			ContainerControl container = new ContainerControl(_formControl) { Type = ContainerControl.Types.Image };

			System.Windows.Controls.Image image = CreateImageElement();

			container.Width = 96;
			container.Height = 96;
			container.IsBorderVisible = false;
			container.IsResizable = true;
			container._contentBorder.Child = image;

			return container;
		}

		/// <summary>
		/// The alignments given are applied to the wrapping TextBlock inside the 72x24 container,
		/// not to the container.
		/// </summary>
		public ContainerControl CreateLabelContainer(string text = "[Label]:", HorizontalAlignment horizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment verticalAlignment = System.Windows.VerticalAlignment.Center)
		{
			ContainerControl container = new ContainerControl(_formControl) { Type = ContainerControl.Types.Label };

			TextBlock textBlock = CreateTextBlockElement(text);
			textBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
			textBlock.HorizontalAlignment = horizontalAlignment;
			textBlock.VerticalAlignment = verticalAlignment;

			container.Width = 72;
			container.Height = 24;
			container.IsResizable = true;
			container._contentBorder.Child = textBlock;

			return container;
		}

		/// <summary>
		/// Builds a line inside a Canvas instead of the grid layout. The container's selection line
		/// moves into that canvas and the four selection rectangles are removed, so selection is
		/// drawn along the line alone.
		/// </summary>
		public ContainerControl CreateLineContainer()
		{
			ContainerControl container = new ContainerControl(_formControl);
			container.Type = ContainerControl.Types.Line;

			System.Windows.Shapes.Line line = CreateLineElement();
			Canvas canvas = new Canvas();
			canvas.Children.Add(line);

			// A WPF element can have only one visual parent, so the selection line must leave the
			// grid before the canvas can take it.
			container._grid.Children.Remove(container._selectionLine);
			canvas.Children.Add(container._selectionLine);

			container._grid.Children.Remove(container._primarySelectionBackRectangle);
			container._grid.Children.Remove(container._primarySelectionFrontRectangle);
			container._grid.Children.Remove(container._secondarySelectionBackRectangle);
			container._grid.Children.Remove(container._secondarySelectionFrontRectangle);

			// Chained assignments run right to left: line.X2 becomes 300, then the selection
			// line's X2, then Width. With Y2 and Height 0, the shape runs from (0,0) to (300,0).
			container.Width = container._selectionLine.X2 = line.X2 = 300;
			container.Height = container._selectionLine.Y2 = line.Y2 = 0;
			container.IsBorderVisible = false;
			container.IsResizable = true;
			container._contentBorder.Child = canvas;

			return container;
		}

		/// <summary>
		/// Extended-selection list that takes its style from the container's resources. Its
		/// handlers let arrow keys move focus item by item without changing the selection. The name
		/// becomes the container's FieldName.
		/// </summary>
		public ContainerControl CreateListBoxContainer(List<string> items = null, int selectedIndex = -1, string name = "")
		{
			ContainerControl container = new ContainerControl(_formControl);
			container.Type = ContainerControl.Types.ListBox;

			ListBox listBox = CreateListBoxElement(items, selectedIndex);
			// FindResource throws when the key is not found, and the cast gives null if the
			// resource is not a Style.
			listBox.Style = container.FindResource("_listBoxStyle") as Style;
			listBox.PreviewKeyDown += listBox_PreviewKeyDown;
			listBox.GotKeyboardFocus += listBox_GotKeyboardFocus;

			container.Width = 96;
			container.Height = 72;
			container.IsBorderVisible = true;
			container.IsResizable = true;
			container.FieldName = name;
			container._contentBorder.Child = listBox;

			return container;
		}

		/// <summary>
		/// Acts only when the ListBox itself, not one of its items, receives focus, and passes
		/// focus to the first item. The selected indexes are saved before and restored after, so
		/// moving focus leaves the selection as it was. With an empty list, index 0 is out of range
		/// and focus stays on the ListBox.
		/// </summary>
		void listBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (!(e.OriginalSource is ListBox))
			{
				return;
			}

			ListBox listBox = sender as ListBox;

			//Cache selected items
			List<int> selectedItemIndexes = GetSelectedItemIndexes(listBox);

			//Transfer the keyboard focus to the appropriate item.
			SetFocusedItem(listBox, 0);

			//Restore selected items
			SetSelectedItems(listBox, selectedItemIndexes);

			e.Handled = true;
		}

		/// <summary>
		/// Takes over the list box's own key handling: Shift+Tab moves focus to the previous
		/// element, Up and Down move focus between items, and Space or Return toggles the focused
		/// item's selection. Each handled key is marked handled.
		/// </summary>
		void listBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			//Note: Use default behavior for Shift+Tab.
			if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Shift)
			{
				// Moves focus backward from the ListBox in the tab order.
				ListBox previousChildListBox = sender as ListBox;
				TraversalRequest traversalRequest = new TraversalRequest(FocusNavigationDirection.Previous);
				previousChildListBox.MoveFocus(traversalRequest);

				e.Handled = true;
			}

			if (e.Key == Key.Down || e.Key == Key.Up)
			{
				ListBox listBox = sender as ListBox;

				//Cache selected items
				List<int> selectedItemIndexes = GetSelectedItemIndexes(listBox);

				//Transfer the keyboard focus to the appropriate item.
				int index = GetFocusedItemIndex(listBox) + (e.Key == Key.Down ? 1 : -1);
				// Example: focus on item 2 plus Down gives 3. With no focused item the index is
				// -1, so Down targets 0 and Up targets -2, which SetFocusedItem ignores, as it
				// does a step past the last item.
				SetFocusedItem(listBox, index);

				//Restore selected items
				SetSelectedItems(listBox, selectedItemIndexes);

				e.Handled = true;
			}

			//Update selection
			if (e.Key == Key.Space || e.Key == Key.Return)
			{
				ListBox listBox = sender as ListBox;

				//Get selected items
				List<int> selectedItemIndexes = GetSelectedItemIndexes(listBox);

				//Toggle selection of the focused item
				int index = GetFocusedItemIndex(listBox);
				// -1 means no item has focus; the selection is then written back unchanged.
				if (index >= 0)
				{
					if (selectedItemIndexes.Contains(index))
					{
						//Deselect the item if it's selected.
						selectedItemIndexes.Remove(index);
					}
					else
					{
						//Select the item if it's not selected.
						selectedItemIndexes.Add(index);
					}
				}

				//Restore selected items
				SetSelectedItems(listBox, selectedItemIndexes);

				e.Handled = true;
			}
		}

		/// <summary>
		/// Scans items in order and returns the first one whose generated container has focus.
		/// Items without a generated container are skipped, and -1 means no focused item was found.
		/// </summary>
		int GetFocusedItemIndex(ListBox listBox)
		{
			for (int index = 0; index < listBox.Items.Count; index++)
			{
				object item = listBox.Items[index];
				ListBoxItem listBoxItem = listBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
				if (listBoxItem != null && listBoxItem.IsFocused)
				{
					return index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Out-of-range indexes and items with no generated container are ignored, leaving focus
		/// where it was.
		/// </summary>
		void SetFocusedItem(ListBox listBox, int index)
		{
			if (index >= 0 && index < listBox.Items.Count)
			{
				ListBoxItem listBoxItem = listBox.ItemContainerGenerator.ContainerFromItem(listBox.Items[index]) as ListBoxItem;
				if (listBoxItem != null)
					listBoxItem.Focus();
			}
		}

		/// <summary>
		/// IndexOf returns the first equal item, so two selected duplicate strings both map to the
		/// first one's index.
		/// </summary>
		List<int> GetSelectedItemIndexes(ListBox listBox)
		{
			List<int> selectedItemIndexes = new List<int>();
			foreach (object selectedItem in listBox.SelectedItems)
			{
				selectedItemIndexes.Add(listBox.Items.IndexOf(selectedItem));
			}

			return selectedItemIndexes;
		}

		/// <summary>
		/// Clears the selection, then re-adds each item by index, so the selection ends up matching
		/// the list passed in.
		/// </summary>
		void SetSelectedItems(ListBox listBox, List<int> selectedItemIndexes)
		{
			listBox.SelectedItems.Clear();
			foreach (int selectedItemIndex in selectedItemIndexes)
			{
				listBox.SelectedItems.Add(listBox.Items[selectedItemIndex]);
			}
		}

		/// <summary>
		/// Empty caption by default, vertically centred in a 72x24 container.
		/// </summary>
		public ContainerControl CreateRadioButtonContainer(string text = "")
		{
			ContainerControl container = new ContainerControl(_formControl) { Type = ContainerControl.Types.RadioButton };

			RadioButton radioButton = CreateRadioButtonElement(text);
			radioButton.VerticalAlignment = System.Windows.VerticalAlignment.Center;

			container.Width = 72;
			container.Height = 24;
			container.IsResizable = true;
			container._contentBorder.Child = radioButton;

			return container;
		}

		/// <summary>
		/// White fill with a 1-unit black stroke, 300x96, without the container border.
		/// </summary>
		public ContainerControl CreateRectangleContainer()
		{
			ContainerControl container = new ContainerControl(_formControl) { Type = ContainerControl.Types.Rectangle };

			System.Windows.Shapes.Rectangle rectangle = CreateRectangleElement();

			container.Width = 300;
			container.Height = 96;
			container.IsResizable = true;
			container.IsBorderVisible = false;
			container._contentBorder.Child = rectangle;

			return container;
		}

		/// <summary>
		/// Starts as [Text], top-aligned, and stays out of Tab navigation. It shares the trimming
		/// handler with edit boxes, so text that overflows the 96-high box is cut from the end.
		/// </summary>
		public ContainerControl CreateTextBoxContainer()
		{
			ContainerControl container = new ContainerControl(_formControl) { Type = ContainerControl.Types.TextBox };

			TextBox textBox = CreateTextBoxElement("[Text]", VerticalAlignment.Top);
			textBox.TextWrapping = System.Windows.TextWrapping.Wrap;
			textBox.AcceptsReturn = true;
			textBox.IsTabStop = false;
			textBox.TabIndex = 0;
			textBox.TextChanged += TextBoxTextChanged;

			container.Width = 300;
			container.Height = 96;
			container.IsBorderVisible = true;
			container.IsResizable = true;
			container._contentBorder.Child = textBox;

			return container;
		}

		Border CreateBorderElement()
		{
			Border border = new Border()
			{
				Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White),
				SnapsToDevicePixels = true
			};

			return border;
		}

		/// <summary>
		/// The caption is a wrapping TextBlock, so long captions can wrap within the container.
		/// </summary>
		CheckBox CreateCheckBoxElement(string text)
		{
			CheckBox checkBox = new CheckBox() { IsChecked = false };

			TextBlock textBlock = CreateTextBlockElement(text);
			textBlock.TextWrapping = System.Windows.TextWrapping.Wrap;

			checkBox.Content = textBlock;
			checkBox.SnapsToDevicePixels = true;

			return checkBox;
		}

		ComboBox CreateComboBoxElement(List<string> items, int selectedIndex)
		{
			ComboBox comboBox = new ComboBox();
			comboBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
			// The drop-down may grow to the primary screen height less 50; a 1080-high screen
			// allows 1030.
			comboBox.MaxDropDownHeight = System.Windows.SystemParameters.PrimaryScreenHeight - 50;

			if (items != null)
			{
				foreach (string item in items)
				{
					comboBox.Items.Add(item);
				}
				// Set only after the items exist; -1 leaves nothing selected.
				comboBox.SelectedIndex = selectedIndex;
			}

			comboBox.SnapsToDevicePixels = true;

			return comboBox;
		}

		Xceed.Wpf.Toolkit.DateTimePicker CreateDateTimePickerElement()
		{
			Xceed.Wpf.Toolkit.DateTimePicker dateTimePicker = new Xceed.Wpf.Toolkit.DateTimePicker();
			dateTimePicker.TextAlignment = System.Windows.TextAlignment.Left;
			dateTimePicker.Format = Xceed.Wpf.Toolkit.DateTimeFormat.Custom;
			dateTimePicker.FormatString = "MMM dd, yyyy HH:mm:ss";

			return dateTimePicker;
		}

		System.Windows.Controls.Image CreateImageElement()
		{
			System.Windows.Controls.Image image = new System.Windows.Controls.Image();
			// The placeholder comes from one of two application assemblies' resources, chosen by
			// whether the program runs in design time.
			if (Settings.Mode == ApplicationModes.DesignTime)
			{
				image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/FormBuilder;component/Resources/Images/image_placeholder_128x128_96dpi.png", UriKind.Relative));
			}
			else
			{
				image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/FormViewer;component/Resources/Images/image_placeholder_128x128_96dpi.png", UriKind.Relative));
			}
			// Fill stretches the picture to the container's size whatever its aspect.
			image.Stretch = System.Windows.Media.Stretch.Fill;
			image.SnapsToDevicePixels = true;

			return image;
		}

		ListBox CreateListBoxElement(List<string> items, int selectedIndex)
		{
			ListBox listBox = new ListBox();

			if (items != null)
			{
				foreach (string item in items)
				{
					listBox.Items.Add(item);
				}
				listBox.SelectedIndex = selectedIndex;
			}

			// The box itself can take focus, which the GotKeyboardFocus handler then passes to an
			// item.
			listBox.IsTabStop = true;
			listBox.SelectionMode = SelectionMode.Extended;
			listBox.SnapsToDevicePixels = true;

			return listBox;
		}

		System.Windows.Shapes.Line CreateLineElement()
		{
			System.Windows.Shapes.Line line = new System.Windows.Shapes.Line()
			{
				StrokeThickness = 5,
				Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black),
				SnapsToDevicePixels = true
			};

			return line;
		}

		RadioButton CreateRadioButtonElement(string text)
		{
			RadioButton radioButton = new RadioButton() { IsChecked = false };

			TextBlock textBlock = CreateTextBlockElement(text);
			textBlock.TextWrapping = System.Windows.TextWrapping.Wrap;

			radioButton.Content = textBlock;
			radioButton.SnapsToDevicePixels = true;

			return radioButton;
		}

		System.Windows.Shapes.Rectangle CreateRectangleElement()
		{
			System.Windows.Shapes.Rectangle rectangle = new System.Windows.Shapes.Rectangle()
			{
				Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White),
				StrokeThickness = 1,
				Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black),
				SnapsToDevicePixels = true
			};

			return rectangle;
		}

		TextBlock CreateTextBlockElement(string text = "[Text]")
		{
			TextBlock textBlock = new TextBlock()
			{
				Text = text,
				SnapsToDevicePixels = true
			};

			return textBlock;
		}

		TextBox CreateTextBoxElement(string text = "[Text]", VerticalAlignment verticalTextAlignment = System.Windows.VerticalAlignment.Top)
		{
			// SpellCheck is a nested property set through the initializer, so spell checking is on
			// for every text and edit box.
			TextBox textBox = new TextBox()
			{
				Text = text,
				VerticalContentAlignment = verticalTextAlignment,
				SpellCheck = { IsEnabled = true },
				SnapsToDevicePixels = true
			};

			return textBox;
		}
	}
}
