using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Telranor.Forms
{
	/// <summary>
	/// Wraps one form control on a page. ContainerFactory puts the control in _contentBorder, and
	/// the values below are read from and written to that element; what it has no place for is
	/// kept in fields.
	/// </summary>
	public partial class ContainerControl : UserControl
	{
		public enum Types { CheckBox, CheckBoxGroup, ComboBox, DateTimePicker, EditBox, Image, Label, Line, ListBox, RadioButton, RadioButtonGroup, Rectangle, SignaturePad, TextBox, Undefined }

		// Clicks this close to the box still hit it, so a line 0 high can be picked.
		private const double HIT_MARGIN = 3;

		// The widest gap between a control and the label that belongs to it.
		private const double LABEL_GAP = 12;

		private readonly FormControl _formControl;

		private Types _type = Types.Undefined;
		private string _fieldName = "";
		private string _groupName = "";
		private string _visibilityExpression = "";
		private string _format = "";
		private string _labelName = "";
		private string _imagePath = "";
		private int _tabOrder;
		private int _mobileOrder;
		private int _angle;
		private bool _isRequired;
		private bool _isReadOnly;
		private bool _isEditingLocked;
		private bool _isUnderlined;
		private bool _isResizable;
		private MobileKeyboard _mobileKeyboard = MobileKeyboard.Default;
		private LineStyle.Types _lineStyleType = LineStyle.Types.Solid;
		private LineSlopes _lineSlope = LineSlopes.Falling;
		private SelectionStates _selectionState = SelectionStates.Unselected;

		public event ContainerHandler OnPreviewSelectionStateChanged;
		public event ContainerHandler OnSelectionStateChanged;
		public event ContainerHandler OnBringToFront;
		public event ContainerHandler OnSendToBack;
		public event ContainerHandler OnContaierGotFocus;
		public event IsDirtyHandler OnContainerIsDirty;

		public ContainerControl(FormControl formControl)
		{
			InitializeComponent();
			_formControl = formControl;

			if (Settings.Mode == ApplicationModes.DesignTime)
			{
				CursorHelper.SetCursor(this, CursorTypes.OpenedHand);
			}
		}

		#region Types

		public static string TypeToFriendlyName(Types type)
		{
			if (type == Types.DateTimePicker)
			{
				return "Date/Time Picker";
			}
			// "CheckBoxGroup" becomes "Check Box Group".
			return Regex.Replace(type.ToString(), "\\B([A-Z])", " $1");
		}

		/// <summary>
		/// The path is relative to the assembly: callers put "/FormBuilder;component/" in front.
		/// "CheckBoxGroup" gives "Resources/Images/check_box_group.png".
		/// </summary>
		public static string TypeToFriendlyImage(Types type)
		{
			return "Resources/Images/" + Regex.Replace(type.ToString(), "\\B([A-Z])", "_$1").ToLower() + ".png";
		}

		public string GetDefaultName()
		{
			return _type == Types.Undefined ? "Control" : _type.ToString();
		}

		#endregion Types

		#region Wrapped element

		/// <summary>
		/// The border stands in until the factory has set the element, so values set before that
		/// are inherited by it.
		/// </summary>
		private FrameworkElement Element
		{
			get { return _contentBorder.Child as FrameworkElement ?? _contentBorder; }
		}

		/// <summary>
		/// The text of a label, or the content of a check box or radio button.
		/// </summary>
		private TextBlock TextBlockElement
		{
			get { return Element as TextBlock ?? (Element as ContentControl)?.Content as TextBlock; }
		}

		/// <summary>
		/// The drawn rectangle, or the drawn line, which is the first child of a line's canvas.
		/// </summary>
		private Shape ShapeElement
		{
			get { return Element as Shape ?? (Element as Canvas)?.Children.OfType<Shape>().FirstOrDefault(); }
		}

		private void SetDirty()
		{
			OnContainerIsDirty?.Invoke(true);
		}

		private static string ItemText(object item)
		{
			return (item as Info.ListItemBase)?.Text ?? item.ToString();
		}

		#endregion Wrapped element

		#region Values

		public Types Type
		{
			get { return _type; }
			set
			{
				_type = value;
				SetDirty();
			}
		}

		public string FieldName
		{
			get { return _fieldName; }
			set
			{
				_fieldName = value;
				SetDirty();
			}
		}

		/// <summary>
		/// "True" or "False" for a check box or radio button, the text of a text box or date, and
		/// the selected item texts of a combo box or list box.
		/// </summary>
		public List<string> FieldValues
		{
			get
			{
				switch (Element)
				{
					case ToggleButton toggleButton:
						return new List<string> { (toggleButton.IsChecked == true).ToString() };
					case TextBox textBox:
						return new List<string> { textBox.Text };
					case ListBox listBox:
						return listBox.SelectedItems.Cast<object>().Select(ItemText).ToList();
					case ComboBox comboBox:
						return comboBox.SelectedItem == null ? new List<string>() : new List<string> { ItemText(comboBox.SelectedItem) };
					default:
						return new List<string>();
				}
			}
		}

		/// <summary>
		/// For a combo box or list box, the items as backtick triples (text`visibility`selected).
		/// </summary>
		public string Text
		{
			get
			{
				if (Element is Selector)
				{
					return Info.ListItemBase.ListToString(ComboBoxItems);
				}
				return (Element as TextBox)?.Text ?? TextBlockElement?.Text ?? "";
			}
			set
			{
				if (Element is Selector)
				{
					ComboBoxItems = Info.ListItemBase.StringToList<Info.ListItemBase>(value);
				}
				else if (Element is TextBox textBox)
				{
					textBox.Text = value;
				}
				else if (TextBlockElement != null)
				{
					TextBlockElement.Text = value;
				}
				SetDirty();
			}
		}

		/// <summary>
		/// Items the factory added as plain strings come back with empty expressions.
		/// </summary>
		public List<Info.ListItemBase> ComboBoxItems
		{
			get
			{
				if (!(Element is ItemsControl itemsControl))
				{
					return new List<Info.ListItemBase>();
				}
				return itemsControl.Items.Cast<object>()
					.Select(item => item as Info.ListItemBase ?? new Info.ListItemBase { Text = item.ToString(), VisibilityExpression = "", SelectedExpression = "" })
					.ToList();
			}
			set
			{
				if (Element is ItemsControl itemsControl)
				{
					itemsControl.Items.Clear();
					itemsControl.DisplayMemberPath = "Text";
					foreach (Info.ListItemBase item in value)
					{
						itemsControl.Items.Add(item);
					}
				}
				SetDirty();
			}
		}

		public string GroupName
		{
			get { return _groupName; }
			set
			{
				_groupName = value;
				if (Element is RadioButton radioButton)
				{
					radioButton.GroupName = value;
				}
				SetDirty();
			}
		}

		public string VisibilityExpression
		{
			get { return _visibilityExpression; }
			set
			{
				_visibilityExpression = value;
				SetDirty();
			}
		}

		public string Format
		{
			get { return _format; }
			set
			{
				_format = value;
				SetDirty();
			}
		}

		public int TabOrder
		{
			get { return _tabOrder; }
			set
			{
				_tabOrder = value;
				KeyboardNavigation.SetTabIndex(Element, value);
				SetDirty();
			}
		}

		public int MobileOrder
		{
			get { return _mobileOrder; }
			set
			{
				_mobileOrder = value;
				SetDirty();
			}
		}

		public bool IsRequired
		{
			get { return _isRequired; }
			set
			{
				_isRequired = value;
				SetDirty();
			}
		}

		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			set
			{
				_isReadOnly = value;
				ApplyReadOnly();
				SetDirty();
			}
		}

		public bool IsChecked
		{
			get { return (Element as ToggleButton)?.IsChecked == true; }
			set
			{
				if (Element is ToggleButton toggleButton)
				{
					toggleButton.IsChecked = value;
				}
				SetDirty();
			}
		}

		/// <summary>
		/// The name of the label that sits just left of this control or just above it, as a
		/// container group places it. Off the form, the name last set.
		/// </summary>
		public string LabelName
		{
			get
			{
				if (_formControl == null || Parent == null || _type == Types.Label)
				{
					return _labelName;
				}
				ContainerControl label = _formControl.Containers.FirstOrDefault(c => c.Type == Types.Label && IsJustLeftOf(c.BoundingRect, BoundingRect))
					?? _formControl.Containers.FirstOrDefault(c => c.Type == Types.Label && IsJustAbove(c.BoundingRect, BoundingRect));
				return label?.FieldName ?? "";
			}
			set
			{
				_labelName = value;
				SetDirty();
			}
		}

		public MobileKeyboard MobileKeyboard
		{
			get { return _mobileKeyboard; }
			set
			{
				_mobileKeyboard = value;
				SetDirty();
			}
		}

		public string ImagePath
		{
			get { return _imagePath; }
		}

		/// <summary>
		/// Shows the picture in an image container. A file that is not there leaves the picture
		/// as it was. Only a change the user made marks the form dirty.
		/// </summary>
		public void SetImagePath(string path, bool isUserAction)
		{
			_imagePath = path;
			if (Element is Image image && System.IO.File.Exists(path))
			{
				// Loaded at once, so the file is not kept open.
				BitmapImage bitmap = new BitmapImage();
				bitmap.BeginInit();
				bitmap.CacheOption = BitmapCacheOption.OnLoad;
				bitmap.UriSource = new Uri(System.IO.Path.GetFullPath(path));
				bitmap.EndInit();
				image.Source = bitmap;
			}
			if (isUserAction)
			{
				SetDirty();
			}
		}

		/// <summary>
		/// A rectangle's fill, a text box's or list's own background, and for a label, check box
		/// or radio button the background behind it.
		/// </summary>
		public Color BackgroundColor
		{
			get { return Conversion.BrushToColor(Element is Rectangle rectangle ? rectangle.Fill : Element is Control control && !(Element is ToggleButton) ? control.Background : _contentBorder.Background); }
			set
			{
				if (Element is Rectangle rectangle)
				{
					rectangle.Fill = Conversion.ColorToBrush(value);
				}
				else if (Element is Control control && !(Element is ToggleButton))
				{
					control.Background = Conversion.ColorToBrush(value);
				}
				else
				{
					_contentBorder.Background = Conversion.ColorToBrush(value);
				}
				SetDirty();
			}
		}

		/// <summary>
		/// A rectangle's or line's stroke; for other types the colour of the container's border.
		/// </summary>
		public Color LineColor
		{
			get { return Conversion.BrushToColor(ShapeElement?.Stroke ?? _contentBorder.BorderBrush); }
			set
			{
				if (ShapeElement != null)
				{
					ShapeElement.Stroke = Conversion.ColorToBrush(value);
				}
				else
				{
					_contentBorder.BorderBrush = Conversion.ColorToBrush(value);
				}
				SetDirty();
			}
		}

		public double LineThickness
		{
			get { return ShapeElement?.StrokeThickness ?? 0; }
			set
			{
				if (ShapeElement != null)
				{
					ShapeElement.StrokeThickness = value;
				}
				SetDirty();
			}
		}

		/// <summary>
		/// The dash pattern is in multiples of the thickness, so it scales with it.
		/// </summary>
		public LineStyle.Types LineStyleType
		{
			get { return _lineStyleType; }
			set
			{
				_lineStyleType = value;
				if (ShapeElement != null)
				{
					ShapeElement.StrokeDashArray = LineStyle.FromLineStyleType(value).DashArray;
				}
				SetDirty();
			}
		}

		public int CornerRadius
		{
			get { return (int)((Element as Rectangle)?.RadiusX ?? 0); }
			set
			{
				if (Element is Rectangle rectangle)
				{
					rectangle.RadiusX = rectangle.RadiusY = value;
				}
				SetDirty();
			}
		}

		/// <summary>
		/// Degrees clockwise; the element turns about its centre.
		/// </summary>
		public int Angle
		{
			get { return _angle; }
			set
			{
				_angle = value;
				Element.RenderTransformOrigin = new Point(0.5, 0.5);
				Element.RenderTransform = new RotateTransform(value);
				SetDirty();
			}
		}

		// The font values are the inherited text properties, so they reach a check box's text
		// too.
		public Color TextColor
		{
			get { return Conversion.BrushToColor((Brush)Element.GetValue(TextElement.ForegroundProperty)); }
			set
			{
				Element.SetValue(TextElement.ForegroundProperty, Conversion.ColorToBrush(value));
				SetDirty();
			}
		}

		public FontFamily FontFamily_
		{
			get { return (FontFamily)Element.GetValue(TextElement.FontFamilyProperty); }
			set
			{
				Element.SetValue(TextElement.FontFamilyProperty, value);
				SetDirty();
			}
		}

		public double FontSize_
		{
			get { return (double)Element.GetValue(TextElement.FontSizeProperty); }
			set
			{
				Element.SetValue(TextElement.FontSizeProperty, value);
				SetDirty();
			}
		}

		public bool IsBold
		{
			get { return (FontWeight)Element.GetValue(TextElement.FontWeightProperty) == FontWeights.Bold; }
			set
			{
				Element.SetValue(TextElement.FontWeightProperty, value ? FontWeights.Bold : FontWeights.Normal);
				SetDirty();
			}
		}

		public bool IsItalics
		{
			get { return (FontStyle)Element.GetValue(TextElement.FontStyleProperty) == FontStyles.Italic; }
			set
			{
				Element.SetValue(TextElement.FontStyleProperty, value ? FontStyles.Italic : FontStyles.Normal);
				SetDirty();
			}
		}

		public bool IsUnderlined
		{
			get { return _isUnderlined; }
			set
			{
				_isUnderlined = value;
				TextDecorationCollection decorations = value ? TextDecorations.Underline : null;
				if (Element is TextBox textBox)
				{
					textBox.TextDecorations = decorations;
				}
				else if (TextBlockElement != null)
				{
					TextBlockElement.TextDecorations = decorations;
				}
				SetDirty();
			}
		}

		/// <summary>
		/// A label moves its text block in the box; a check box or radio button aligns its content;
		/// text boxes align their text and lists their items.
		/// </summary>
		public HorizontalAlignment HorizontalTextAlignment
		{
			get
			{
				switch (Element)
				{
					case TextBlock textBlock:
						return textBlock.HorizontalAlignment;
					case TextBox textBox:
						return Conversion.TextAlignmentToHorizontalAlignment(textBox.TextAlignment);
					case Control control:
						return control.HorizontalContentAlignment;
					default:
						return HorizontalAlignment.Left;
				}
			}
			set
			{
				TextAlignment textAlignment = Conversion.HorizontalAlignmentToTextAlignment(value);
				if (Element is TextBox textBox)
				{
					textBox.TextAlignment = textAlignment;
				}
				else if (Element is Control control)
				{
					control.HorizontalContentAlignment = value;
				}
				else if (Element is TextBlock)
				{
					Element.HorizontalAlignment = value;
				}
				if (TextBlockElement != null)
				{
					TextBlockElement.TextAlignment = textAlignment;
				}
				SetDirty();
			}
		}

		/// <summary>
		/// Text boxes and lists align their content; a label or check box moves in the box. Shapes
		/// and images keep filling the box.
		/// </summary>
		public VerticalAlignment VerticalTextAlignment
		{
			get
			{
				if (Element is Control control && !(Element is ToggleButton))
				{
					return control.VerticalContentAlignment;
				}
				return Element.VerticalAlignment;
			}
			set
			{
				if (Element is Control control && !(Element is ToggleButton))
				{
					control.VerticalContentAlignment = value;
				}
				else if (Element is TextBlock || Element is ToggleButton)
				{
					Element.VerticalAlignment = value;
				}
				SetDirty();
			}
		}

		public LineSlopes LineSlope
		{
			get { return _lineSlope; }
			set
			{
				SetLineSlope(value);
				SetDirty();
			}
		}

		/// <summary>
		/// Draws a line container's line and selection line across its box: Rising from bottom-left
		/// to top-right, Falling from top-left to bottom-right. Other types only keep the value.
		/// </summary>
		public void SetLineSlope(LineSlopes lineSlope)
		{
			_lineSlope = lineSlope;
			if (_type == Types.Line && Element is Canvas canvas)
			{
				foreach (Line line in canvas.Children.OfType<Line>())
				{
					line.X1 = 0;
					line.X2 = Width;
					line.Y1 = lineSlope == LineSlopes.Rising ? Height : 0;
					line.Y2 = lineSlope == LineSlopes.Rising ? 0 : Height;
				}
			}
			ShowSelection();
		}

		public bool IsBorderVisible
		{
			get { return _contentBorder.BorderThickness.Left > 0; }
			set
			{
				_contentBorder.BorderThickness = new Thickness(value ? 1 : 0);
				SetDirty();
			}
		}

		public bool IsResizable
		{
			get { return _isResizable; }
			set
			{
				_isResizable = value;
				ShowSelection();
				SetDirty();
			}
		}

		#endregion Values

		#region Layout

		public double Left
		{
			get { return Canvas.GetLeft(this); }
			set { Canvas.SetLeft(this, value); }
		}

		public double Top
		{
			get { return Canvas.GetTop(this); }
			set { Canvas.SetTop(this, value); }
		}

		public Point TopLeft
		{
			get { return new Point(Left, Top); }
			set { MoveTo(value); }
		}

		public void MoveTo(Point point)
		{
			Left = point.X;
			Top = point.Y;
		}

		public Rect BoundingRect
		{
			get { return new Rect(Left, Top, Width, Height); }
		}

		public double HorizontalCenter
		{
			get { return Left + Width / 2; }
			set { Left = value - Width / 2; }
		}

		public double VerticalCenter
		{
			get { return Top + Height / 2; }
			set { Top = value - Height / 2; }
		}

		public bool Contains(Point point)
		{
			Rect rect = BoundingRect;
			rect.Inflate(HIT_MARGIN, HIT_MARGIN);
			return rect.Contains(point);
		}

		public bool IntersectsWith(Rect rect)
		{
			return BoundingRect.IntersectsWith(rect);
		}

		/// <summary>
		/// The container itself takes the clicks on its box, so FormControl sees it as the source
		/// while the element takes no input.
		/// </summary>
		protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
		{
			Rect rect = new Rect(RenderSize);
			rect.Inflate(HIT_MARGIN, HIT_MARGIN);
			return rect.Contains(hitTestParameters.HitPoint) ? new PointHitTestResult(this, hitTestParameters.HitPoint) : null;
		}

		/// <summary>
		/// WPF hit tests only inside the drawn bounds, so an unseen box HIT_MARGIN wider on each
		/// side lets HitTestCore take the margin.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			Rect rect = new Rect(RenderSize);
			rect.Inflate(HIT_MARGIN, HIT_MARGIN);
			drawingContext.DrawRectangle(Brushes.Transparent, null, rect);
		}

		// A group places a control 6 pixels right of its label, or its items right below it.
		private static bool IsJustLeftOf(Rect label, Rect control)
		{
			return label.Right <= control.Left && control.Left - label.Right <= LABEL_GAP && label.Top < control.Bottom && control.Top < label.Bottom;
		}

		private static bool IsJustAbove(Rect label, Rect control)
		{
			return label.Bottom <= control.Top && control.Top - label.Bottom <= LABEL_GAP && label.Left < control.Right && control.Left < label.Right;
		}

		private void ContainerControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			SetLineSlope(_lineSlope);
		}

		#endregion Layout

		#region Selection

		public SelectionStates SelectionState
		{
			get { return _selectionState; }
			set
			{
				if (value == _selectionState)
				{
					return;
				}
				OnPreviewSelectionStateChanged?.Invoke(this);
				_selectionState = value;
				ShowSelection();
				OnSelectionStateChanged?.Invoke(this);
			}
		}

		public bool IsSelected
		{
			get { return _selectionState != SelectionStates.Unselected; }
		}

		public bool IsPrimarySelected
		{
			get { return _selectionState == SelectionStates.PrimarySelected; }
		}

		public bool IsSecondarySelected
		{
			get { return _selectionState == SelectionStates.SecondarySelected; }
		}

		/// <summary>
		/// A line shows its selection line, which the factory moved beside it, and handles at its
		/// two ends only; other types show rectangles and all eight handles.
		/// </summary>
		private void ShowSelection()
		{
			bool isLine = _type == Types.Line;
			_primarySelectionBackRectangle.Visibility = _primarySelectionFrontRectangle.Visibility = IsPrimarySelected && !isLine ? Visibility.Visible : Visibility.Collapsed;
			_secondarySelectionBackRectangle.Visibility = _secondarySelectionFrontRectangle.Visibility = IsSecondarySelected && !isLine ? Visibility.Visible : Visibility.Collapsed;
			_selectionLine.Visibility = IsSelected && isLine ? Visibility.Visible : Visibility.Collapsed;
			_selectionLine.Stroke = IsPrimarySelected ? _primarySelectionFrontRectangle.Stroke : _secondarySelectionFrontRectangle.Stroke;

			foreach (Thumb thumb in _grid.Children.OfType<Thumb>())
			{
				bool isShown = IsPrimarySelected && _isResizable && (!isLine || IsLineEnd((ThumbLocations)thumb.Tag));
				thumb.Visibility = isShown ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		private bool IsLineEnd(ThumbLocations thumbLocation)
		{
			if (_lineSlope == LineSlopes.Rising)
			{
				return thumbLocation == ThumbLocations.BottomLeft || thumbLocation == ThumbLocations.TopRight;
			}
			return thumbLocation == ThumbLocations.TopLeft || thumbLocation == ThumbLocations.BottomRight;
		}

		#endregion Selection

		#region Modes

		/// <summary>
		/// On the design surface the element takes no mouse input and no focus, so clicks select
		/// and drag the container.
		/// </summary>
		public void SetNavigationMode(NavigationModes navigationMode)
		{
			if (navigationMode == NavigationModes.Disabled)
			{
				_contentBorder.IsHitTestVisible = false;
				DisableFocus(_contentBorder);
			}
		}

		private static void DisableFocus(DependencyObject element)
		{
			if (element is UIElement uiElement)
			{
				uiElement.Focusable = false;
			}
			KeyboardNavigation.SetIsTabStop(element, false);
			KeyboardNavigation.SetTabNavigation(element, KeyboardNavigationMode.None);
			foreach (DependencyObject child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
			{
				DisableFocus(child);
			}
		}

		/// <summary>
		/// A check box counts as empty while unchecked, and a radio button while no button of its
		/// group is checked.
		/// </summary>
		public bool Validate()
		{
			if (!_isRequired)
			{
				return true;
			}
			if (Element is RadioButton)
			{
				return _formControl.Containers.Any(c => c.Type == Types.RadioButton && c.GroupName == _groupName && c.IsChecked);
			}
			if (Element is ToggleButton toggleButton)
			{
				return toggleButton.IsChecked == true;
			}
			return FieldValues.Any(value => !string.IsNullOrWhiteSpace(value));
		}

		public void LockEditing(bool lockEditing)
		{
			_isEditingLocked = lockEditing;
			ApplyReadOnly();
		}

		/// <summary>
		/// Text boxes turn read-only; other controls are disabled.
		/// </summary>
		private void ApplyReadOnly()
		{
			bool isReadOnly = _isReadOnly || _isEditingLocked;
			if (Element is TextBoxBase textBox)
			{
				textBox.IsReadOnly = isReadOnly;
			}
			else if (Element is Control control)
			{
				control.IsEnabled = !isReadOnly;
			}
		}

		#endregion Modes

		#region Events

		private void ContainerControl_IsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (Settings.Mode == ApplicationModes.DesignTime)
			{
				CursorHelper.SetCursor(this, IsMouseCaptured ? CursorTypes.ClosedHand : CursorTypes.OpenedHand);
			}
		}

		private void _contentBorder_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			OnContaierGotFocus?.Invoke(this);
		}

		private void _bringToFrontMenuItem_Click(object sender, RoutedEventArgs e)
		{
			OnBringToFront?.Invoke(this);
		}

		private void _sendToBackMenuItem_Click(object sender, RoutedEventArgs e)
		{
			OnSendToBack?.Invoke(this);
		}

		#endregion Events
	}
}
