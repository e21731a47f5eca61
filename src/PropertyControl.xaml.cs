/*
 * Keeps a property panel in step with the containers selected in a form designer and writes the
 * user's edits back to them. Selection notifications update _selectedContainers. When the primary
 * container is the one that changed, PopulateProperties fills the editors from it. The union of
 * the per-type property lists then decides which rows and expanders are shown. Change handlers
 * write edited values back, some to the primary container only and most to every selected
 * container; X, Y, width and height edits also push batched undo commands through
 * OnAddUndoCommand. _enableApplyingSettings is cleared while the panel fills its own editors, so
 * the change events that filling raises do not write back into the containers.
 */
using Telranor.Forms.Undo;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranor.Forms
{
    public partial class PropertyControl : UserControl
	{
        /// <summary>
        /// A new dialog is created on each qualifying click of the text box; this field holds only
        /// the most recent one.
        /// </summary>
        private ListItemEditorWindow _listItemEditorWindow = null;
        private FormatEditorWindow _formatEditorWindow = null;

        /// <summary>
        /// Raised through AddUndoCommand with one BatchCommand per layout edit; with no subscriber,
        /// the edits still apply but no undo entry is kept.
        /// </summary>
        public event OnAddUndoCommandHandler OnAddUndoCommand;
        /// <summary>
        /// The panel never sets FieldName itself; the subscriber gets the primary container and the
        /// requested text, and ApplyNameProperty then re-reads FieldName into the box.
        /// </summary>
        public event OnApplyNamePropertyHandler OnApplyNameProperty;
        /// <summary>
        /// Raised when a primary container is populated and when AlignText changes alignment, so a
        /// subscriber can show the current alignment; this control has no alignment editor of its
        /// own.
        /// </summary>
        public event OnVerticalTextAlignmentHandler OnVerticalTextAlignmentChanged;
        public event OnHorizontalTextAlignmentHandler OnHorizontalTextAlignmentChanged;

        /// <summary>
        /// Guard read by every write-back handler: while it is false they return at once. Each
        /// method that clears it sets it back to true at its end, so editor values set by code
        /// during that span are not copied into the containers.
        /// </summary>
        private bool _enableApplyingSettings = true;
        /// <summary>
        /// Filled once in the constructor and exposed through the read-only properties below so
        /// XAML bindings can reach them.
        /// </summary>
        private ObservableCollection<FontFamily> _fontNames = new ObservableCollection<FontFamily>();
        private ObservableCollection<LineStyle> _lineStyles = new ObservableCollection<LineStyle>();
        /// <summary>
        /// Holds display strings made by Conversion.MobileKeyboardToString; the combo's selection
        /// is turned back into an enum with StringToMobileKeyboard.
        /// </summary>
        public ObservableCollection<string> _mobileKeyboards = new ObservableCollection<string>();

        /// <summary>
        /// Selected containers in the order they were selected; OnSelectionStateChanged keeps out
        /// duplicates. Several handlers use the first entry whose IsPrimarySelected is true.
        /// </summary>
        public List<ContainerControl> _selectedContainers = new List<ContainerControl>();
        /// <summary>
        /// Union of the property lists of all selected container types, rebuilt by
        /// GetRelevantProperties and read by GetRowHeight and GetCategoryVisibility.
        /// </summary>
        private List<Property> _relevantProperties = new List<Property>();

        #region ---------- Current Properties ----------

        /// <summary>
        /// One value per expander in the panel; GetCategoryProperties maps each one to its list of
        /// properties.
        /// </summary>
        private enum Category
        {
            General, Layout, Appearance, Text, Image, Misc
        }

        /// <summary>
        /// One value per editor row; ShowRelevantProperties sets the height of each row from this
        /// enum's membership in _relevantProperties.
        /// </summary>
        private enum Property
        {
            Name, RadioGroup, TabIndex, Required, ReadOnly, Visibility, X, Y, Width, Height, Background, LineColor, LineThickness, LineStyle, CornerRadius, Angle, Text, Custom, TextColor, Font, FontSize, FontStyle, ImagePath, MobileKeyboard
        }

        /// <summary>
        /// Category lists decide only whether an expander is shown. Property.Visibility sits in
        /// none of them, but every control list that contains it also contains Name, so the General
        /// expander is shown whenever its row is.
        /// </summary>
        private List<Property> _generalProperties = new List<Property>()
        {
            Property.Name, Property.RadioGroup, Property.TabIndex, Property.Required, Property.ReadOnly
        };

        private List<Property> _layoutProperties = new List<Property>()
        {
            Property.X, Property.Y, Property.Width, Property.Height
        };

        private List<Property> _appearanceProperties = new List<Property>()
        {
            Property.Background, Property.LineColor, Property.LineThickness, Property.LineStyle, Property.CornerRadius, Property.Angle
        };

        private List<Property> _textProperties = new List<Property>()
        {
            Property.Text, Property.Custom, Property.TextColor, Property.Font, Property.FontSize, Property.FontStyle
        };

        private List<Property> _imageCategoryProperties = new List<Property>()
        {
            Property.ImagePath
        };

        private List<Property> _miscProperties = new List<Property>()
        {
            Property.MobileKeyboard
        };

        #endregion

        #region ---------- Control Properties ----------

		/// <summary>
		/// Per-type lists of rows that apply. With a mixed selection the rows are united, not
		/// intersected: a Line together with a Label shows both the line rows and the text rows.
		/// </summary>
		private List<Property> _checkBoxProperties = new List<Property>()
		{
			Property.Name, Property.TabIndex, Property.ReadOnly, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.Background, Property.Angle, Property.Text, Property.TextColor, Property.Font, Property.FontSize, Property.FontStyle
		};

		private List<Property> _comboBoxProperties = new List<Property>()
        {
            Property.Name, Property.TabIndex, Property.Required, Property.ReadOnly, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.Background, Property.Angle, Property.Text, Property.TextColor, Property.Font, Property.FontSize, Property.FontStyle
        };

        private List<Property> _dateTimePickerProperties = new List<Property>()
        {
            Property.Name, Property.TabIndex, Property.Required, Property.ReadOnly, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.Background, Property.Angle, Property.Text, Property.TextColor, Property.Font, Property.FontSize, Property.FontStyle
        };

        private List<Property> _editBoxProperties = new List<Property>()
        {
            Property.Name, Property.TabIndex, Property.Required, Property.ReadOnly, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.Background, Property.Angle, Property.Text, Property.Custom, Property.TextColor, Property.Font, Property.FontSize, Property.FontStyle, Property.MobileKeyboard
        };

        private List<Property> _labelProperties = new List<Property>()
        {
            Property.Name, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.Background, Property.Angle, Property.Text, Property.TextColor, Property.Font, Property.FontSize, Property.FontStyle
        };

        private List<Property> _lineProperties = new List<Property>()
        {
            Property.Name, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.LineColor, Property.LineThickness, Property.LineStyle
        };

        private List<Property> _listBoxProperties = new List<Property>()
        {
            Property.Name, Property.TabIndex, Property.Required, Property.ReadOnly, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.Background, Property.Angle, Property.Text, Property.TextColor, Property.Font, Property.FontSize, Property.FontStyle
        };

        private List<Property> _imageControlProperties = new List<Property>()
        {
            Property.Name, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.Angle, Property.ImagePath
        };

        private List<Property> _radioButtonProperties = new List<Property>()
        {
            Property.Name, Property.RadioGroup, Property.TabIndex, Property.Required, Property.ReadOnly, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.Background, Property.Angle, Property.Text, Property.TextColor, Property.Font, Property.FontSize, Property.FontStyle
        };

        private List<Property> _rectangleProperties = new List<Property>()
        {
            Property.Name, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.Background, Property.LineColor, Property.LineThickness, Property.LineStyle, Property.CornerRadius, Property.Angle
        };

        private List<Property> _textBoxProperties = new List<Property>()
        {
            Property.Name, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.Background, Property.Angle, Property.Text, Property.TextColor, Property.Font, Property.FontSize, Property.FontStyle
        };

        private List<Property> _allProperties = new List<Property>()
        {
            Property.Name, Property.RadioGroup, Property.TabIndex, Property.Required, Property.Visibility, Property.X, Property.Y, Property.Width, Property.Height, Property.Background, Property.LineColor, Property.LineThickness, Property.LineStyle, Property.CornerRadius, Property.Angle, Property.Text, Property.Custom, Property.TextColor, Property.Font, Property.FontSize, Property.FontStyle, Property.ImagePath, Property.MobileKeyboard
        };

        #endregion

        #region ---------- Property Control ----------

        /// <summary>
        /// DataContext is set to this control so XAML bindings to FontNames, LineStyles and
        /// MobileKeyboards resolve here. The lists are filled after InitializeComponent, and
        /// because they are ObservableCollections the bound controls still receive the added items.
        /// </summary>
        public PropertyControl()
		{
			this.InitializeComponent();
            this.DataContext = this;

            InitializeLineStyles();
            InitializeFonts();
            InitializeMobileKeyboards();
		}

        #endregion

        #region ---------- Lists ----------

        public ObservableCollection<FontFamily> FontNames
        {
            get
            {
                return _fontNames;
            }
        }

        public ObservableCollection<LineStyle> LineStyles
        {
            get
            {
                return _lineStyles;
            }
        }

        public ObservableCollection<string> MobileKeyboards
        {
            get
            {
                return _mobileKeyboards;
            }
        }
        #endregion

        #region ---------- Initialization ----------

        /// <summary>
        /// Six entries in a fixed order. PopulateProperties selects one by comparing Type, so each
        /// type must appear here for a container's style to show as selected.
        /// </summary>
        private void InitializeLineStyles()
        {
            LineStyles.Add(LineStyle.FromLineStyleType(LineStyle.Types.Solid));
            LineStyles.Add(LineStyle.FromLineStyleType(LineStyle.Types.Dash));
            LineStyles.Add(LineStyle.FromLineStyleType(LineStyle.Types.Dot));
            LineStyles.Add(LineStyle.FromLineStyleType(LineStyle.Types.DashDot));
            LineStyles.Add(LineStyle.FromLineStyleType(LineStyle.Types.DashDotDot));
            LineStyles.Add(LineStyle.FromLineStyleType(LineStyle.Types.BigDash));
        }

        /// <summary>
        /// Every installed system font family is added; the font combo's selection is set straight
        /// to the container's FontFamily_ object.
        /// </summary>
        private void InitializeFonts()
        {
            foreach (FontFamily font in Fonts.SystemFontFamilies)
            {
                FontNames.Add(font);
            }
        }

        /// <summary>
        /// Four keyboards are stored as strings. PopulateProperties selects by the string of the
        /// container's keyboard, so both sides must use the same conversion.
        /// </summary>
        private void InitializeMobileKeyboards()
        {
            _mobileKeyboards.Add(Conversion.MobileKeyboardToString(MobileKeyboard.Default));
            _mobileKeyboards.Add(Conversion.MobileKeyboardToString(MobileKeyboard.Alphanumeric));
            _mobileKeyboards.Add(Conversion.MobileKeyboardToString(MobileKeyboard.Numeric));
            _mobileKeyboards.Add(Conversion.MobileKeyboardToString(MobileKeyboard.Handwriting));
        }

        #endregion

        #region ---------- Selection ----------

        /// <summary>
        /// When the given container is primary, the current name box text is committed to the
        /// primary entry of _selectedContainers. This lets a name that was typed but not yet
        /// confirmed by Return or focus loss reach its container before the box is repopulated.
        /// </summary>
        public void OnPreviewSelectionStateChanged(ContainerControl container)
        {
            if (container.IsPrimarySelected)
            {
                ApplyNameProperty();
            }
        }

		/// <summary>
		/// Updates the selection list, refills the editors if the primary container changed, and
		/// recomputes which rows are shown. All of this runs with the write-back guard off.
		/// </summary>
		public void OnSelectionStateChanged(ContainerControl container)
		{
            // Without this, each editor value set in PopulateProperties would fire its change
            // handler and write straight back into the selected containers.
            _enableApplyingSettings = false;

            // Contains prevents a second entry when a container is reported selected again.
            if (container.IsSelected) // The container is being selected
			{
                if (!_selectedContainers.Contains(container)) // Container has not been selected
				{
					_selectedContainers.Add(container);
				}
			}
			else // The container is being deselected
			{
				_selectedContainers.Remove(container);
			}

            // Only the primary container fills the editors; a selection that adds or drops a
            // non-primary container changes which rows show but keeps the primary's values in the
            // editors.
            if (container.IsPrimarySelected) // A primary selected container has been selected/deselected
			{
				PopulateProperties(container);
			}

            // With nothing selected, _relevantProperties becomes empty below, so every row gets
            // height 0 and every expander collapses; ClearProperties only resets the boxes it
            // names.
            if (_selectedContainers.Count == 0) // No container has been selected yet
            {
                ClearProperties();
            }

            // Must come after the list update above, since it reads _selectedContainers.
            GetAndShowRelevantProperties();

            _enableApplyingSettings = true;
		}

        #endregion

        #region ---------- Container Change Notifications ----------

        /// <summary>
        /// Removes the container and blanks the main boxes whether or not other containers stay
        /// selected; the guard is off while the boxes are cleared.
        /// </summary>
        public void OnDeletedContainer(ContainerControl container)
        {
            _enableApplyingSettings = false;

            _selectedContainers.Remove(container);
            ClearProperties();

            _enableApplyingSettings = true;
        }

		/// <summary>
		/// Refreshes the X, Y, width and height boxes from the given container; PopulateCoordinates
		/// returns without change if it is null.
		/// </summary>
		public void OnDraggedContainer(ContainerControl container)
		{
            _enableApplyingSettings = false;

			PopulateCoordinates(container);

            _enableApplyingSettings = true;
		}

		public void OnResizedContainer(ContainerControl container)
		{
            _enableApplyingSettings = false;

			PopulateCoordinates(container);

            _enableApplyingSettings = true;
		}

        #endregion

        /// <summary>
        /// Resets the title, name, group, text and coordinate boxes. The text box is made editable
        /// again, because a previous ListBox or ComboBox selection may have left it read-only.
        /// </summary>
        private void ClearProperties()
        {
            _propertiesTitleTextBox.Text = "";
            _propertiesTitleImage.Source = null;
            _nameTextBox.Clear();
			_radioGroupTextBox.Clear();
			_textTextBox.Clear();
            _textTextBox.IsReadOnly = false;
            _leftTextBox.Clear();
            _topTextBox.Clear();
            _widthTextBox.Clear();
            _heightTextBox.Clear();
        }

		/// <summary>
		/// Copies each editable value of the container into its editor. Callers turn the guard off
		/// first, so the change events raised by these assignments return early.
		/// </summary>
		private void PopulateProperties(ContainerControl container)
		{
            // General
            _propertiesTitleTextBox.Text = ContainerControl.TypeToFriendlyName(container.Type);
            // The image path is made into a relative pack URI inside the FormBuilder assembly,
            // using the file name from TypeToFriendlyImage.
            _propertiesTitleImage.Source = new BitmapImage(new Uri("/FormBuilder;component/" + ContainerControl.TypeToFriendlyImage(container.Type), UriKind.Relative));
            _visibilityTextBox.Text = container.VisibilityExpression;
            _nameTextBox.Text = container.FieldName;
            _radioGroupTextBox.Text = container.GroupName;
            _tabOrderSpinner.Value = container.TabOrder;
			_isRequiredCheckBox.IsChecked = container.IsRequired;
			_isReadOnlyCheckBox.IsChecked = container.IsReadOnly;

            // Layout
            PopulateCoordinates(container);

            // Appearance
            _backgroundColorPicker.SelectedColor = container.BackgroundColor;
			_lineColorPicker.SelectedColor = container.LineColor;
			// The spinner holds whole numbers, so a fractional thickness is truncated by the cast,
			// for example 2.7 shows as 2.
			_lineThicknessSpinner.Value = (int)container.LineThickness;

            // The container stores only the style type, so the matching LineStyle object is found
            // among the combo items; if none matches, the previous selection stays.
            LineStyle.Types lineStyleType = container.LineStyleType;

            foreach (LineStyle lineStyle in _lineStyleComboBox.Items)
            {
                if (lineStyle.Type == lineStyleType)
                {
                    _lineStyleComboBox.SelectedItem = lineStyle;
                    break;
                }
            }

			_cornerRadiusSpinner.Value = container.CornerRadius;
			_angleSpinner.Value = container.Angle;

            // Text
            _textTextBox.Text = container.Text;

            // ListBox and ComboBox items are not typed in directly: a read-only box sends clicks
            // to the list-item editor dialog in _textTextBox_PreviewMouseDown.
            if ((container.Type == ContainerControl.Types.ListBox) || (container.Type == ContainerControl.Types.ComboBox))
            {
                _textTextBox.IsReadOnly = true;
            }
            else
            {
                _textTextBox.IsReadOnly = false;
            }

            _formatTextBox.Text = container.Format;
			_textColorPicker.SelectedColor = container.TextColor;

            // A null font family leaves the combo's previous selection in place.
            var fontFamily = container.FontFamily_;
            if (fontFamily != null)
            {
                _fontComboBox.SelectedItem = fontFamily;
            }

            // The font size is rounded by Round and cast to int for the spinner.
            _fontSizeSpinner.Value = (int)container.FontSize_.Round();
			_boldToggleButton.IsChecked = container.IsBold;
			_italicsToggleButton.IsChecked = container.IsItalics;
			_underlineToggleButton.IsChecked = container.IsUnderlined;

            // There is no alignment editor here, so subscribers are told the primary container's
            // alignments instead.
            if (OnHorizontalTextAlignmentChanged != null)
			{
				OnHorizontalTextAlignmentChanged(container.HorizontalTextAlignment);
			}

			if (OnVerticalTextAlignmentChanged != null)
			{
				OnVerticalTextAlignmentChanged(container.VerticalTextAlignment);
			}

            // Image
            _imagePathTextBox.Text = container.ImagePath;

            // Misc
            _mobileKeyboardComboBox.SelectedItem = Conversion.MobileKeyboardToString(container.MobileKeyboard);
        }

        /// <summary>
        /// Writes only the four layout boxes. Callers such as OnDraggedContainer use it apart from
        /// PopulateProperties, to refresh them while a container moves.
        /// </summary>
        private void PopulateCoordinates(ContainerControl container)
        {
            if (container == null)
            {
                return;
            }

            _leftTextBox.Text = container.Left.ToString();
            _topTextBox.Text = container.Top.ToString();
            _widthTextBox.Text = container.Width.ToString();
            _heightTextBox.Text = container.Height.ToString();
        }

        /// <summary>
        /// Forwards an undo command to the subscriber; with none, the command is dropped.
        /// </summary>
        private void AddUndoCommand(Undo.ICommand command)
        {
            if (OnAddUndoCommand != null)
            {
                OnAddUndoCommand(command);
            }
        }

        #region ---------- General Properties ----------

        /// <summary>
        /// The name is committed on Return or on focus loss, not on every keystroke as the group,
        /// visibility, text and format boxes are.
        /// </summary>
        private void _nameTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
                ApplyNameProperty();
			}
		}

        private void _nameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ApplyNameProperty();
        }

        /// <summary>
        /// Public so the designer can commit a pending name. Only the primary container is renamed,
        /// through the OnApplyNameProperty subscriber; if no selected container is primary, nothing
        /// happens. Re-reading FieldName afterwards makes the box match the name the subscriber
        /// actually applied.
        /// </summary>
        public void ApplyNameProperty()
        {
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
            {
                if (container.IsPrimarySelected)
                {
                    if (OnApplyNameProperty != null)
                    {
                        OnApplyNameProperty(container, _nameTextBox.Text);
                    }
                    // The box shows the name the container was given.
                    _nameTextBox.Text = container.FieldName;

                    break;
                }
            }
        }

        /// <summary>
        /// Each keystroke sets the radio group name on the primary container only.
        /// </summary>
        private void _groupTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				if (container.IsPrimarySelected)
				{
					container.GroupName = _radioGroupTextBox.Text;
					break;
				}
			}
		}

        private void _tabOrderSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
            if (!_enableApplyingSettings || _tabOrderSpinner.Value == null)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				// A cleared spinner (null) changes nothing. Tab order, and the other multi-container
				// edits below, are written to every selected container, not only the primary one.
				container.TabOrder = (int)_tabOrderSpinner.Value;
			}
		}

		private void _isRequiredCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			MakeSelectedContainersRequired(true);
		}

		private void _isRequiredCheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			MakeSelectedContainersRequired(false);
		}

        /// <summary>
        /// Shared by the Checked and Unchecked handlers. It writes to every selected container,
        /// including types whose list lacks Required, such as a CheckBox in a mixed selection.
        /// </summary>
        private void MakeSelectedContainersRequired(bool isRequired)
        {
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
            {
                container.IsRequired = isRequired;
            }
        }

		private void _isReadOnlyCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			MakeSelectedContainersReadOnly(true);
		}

		private void _isReadOnlyCheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			MakeSelectedContainersReadOnly(false);
		}

        /// <summary>
        /// Same pattern as MakeSelectedContainersRequired, for the read-only flag.
        /// </summary>
        private void MakeSelectedContainersReadOnly(bool isReadOnly)
        {
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
            {
                container.IsReadOnly = isReadOnly;
            }
        }
        
        /// <summary>
        /// The visibility expression is written to the primary container only, on every keystroke.
        /// </summary>
        private void _visibilityTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				if (container.IsPrimarySelected)
				{
					container.VisibilityExpression = _visibilityTextBox.Text;
					break;
				}
			}
		}

        #endregion

        #region ---------- Layout Properties ----------

        /// <summary>
        /// Each layout box applies its value only when Return is pressed, so partly typed numbers
        /// do not move or resize anything.
        /// </summary>
        private void _leftTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ApplyLeftProperty();
            }
        }

        private void _topTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ApplyTopProperty();
            }
        }
        
        private void _widthTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ApplyWidthProperty();
            }
        }

        private void _heightTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ApplyHeightProperty();
            }
        }

        /// <summary>
        /// Moves all selected containers by the same amount, taken from the primary. For example,
        /// if the primary's Left is 100 and another container's is 40, typing 130 gives a delta of
        /// 30, and they end at 130 and 70. The primary's current Left is passed as StringToDouble's
        /// second argument.
        /// </summary>
        private void ApplyLeftProperty()
        {
            if (!_enableApplyingSettings)
            {
                return;
            }

            double xDelta = 0;
            
            foreach (ContainerControl container in _selectedContainers)
            {
                if (container.IsPrimarySelected)
                {
                    xDelta = Conversion.StringToDouble(_leftTextBox.Text, container.Left) - container.Left;
                    break;
                }
            }

            // A zero delta, from unchanged text or a value equal to the current one, adds no undo
            // entry.
            if (xDelta != 0)
            {
                // All the moves go into one BatchCommand, handed over as a single undo entry.
                BatchCommand batchCommand = new BatchCommand();

                // Move all the selected containers
                foreach (ContainerControl container in _selectedContainers)
                {
                    // The position is changed here directly, and the MoveCommand records the same
                    // vector for the undo history.
                    container.Left += xDelta;
                    batchCommand.AddCommand(new MoveCommand(container, new Vector(xDelta, 0)));
                }

                AddUndoCommand(batchCommand);
            }
        }

        /// <summary>
        /// Same scheme as ApplyLeftProperty on the vertical axis: the primary's delta is applied to
        /// every selected container.
        /// </summary>
        private void ApplyTopProperty()
        {
            if (!_enableApplyingSettings)
            {
                return;
            }

            double yDelta = 0;
            
            foreach (ContainerControl container in _selectedContainers)
            {
                if (container.IsPrimarySelected)
                {
                    yDelta = Conversion.StringToDouble(_topTextBox.Text, container.Top) - container.Top;
                    break;
                }
            }

            if (yDelta != 0)
            {
                BatchCommand batchCommand = new BatchCommand();

                // Move all the selected containers
                foreach (ContainerControl container in _selectedContainers)
                {
                    container.Top += yDelta;
                    batchCommand.AddCommand(new MoveCommand(container, new Vector(0, yDelta)));
                }

                AddUndoCommand(batchCommand);
            }
        }

        /// <summary>
        /// Unlike X and Y, the typed width is applied absolutely to each container. For example,
        /// widths 50 and 80 with 100 typed give deltas 50 and 20, and both end at 100. Each
        /// container's own width is passed as StringToDouble's second argument.
        /// </summary>
        private void ApplyWidthProperty()
        {
            if (!_enableApplyingSettings)
            {
                return;
            }

            BatchCommand batchCommand = new BatchCommand();
            double widthDelta = 0;
            
            foreach (ContainerControl container in _selectedContainers)
            {
                widthDelta = Conversion.StringToDouble(_widthTextBox.Text, container.Width) - container.Width;
                container.Width = container.Width + widthDelta;

                if (widthDelta != 0)
                {
                    // For a line, SetLineSlope is called again with the container's own LineSlope
                    // after its width changes.
                    if (container.Type == ContainerControl.Types.Line)
                    {
                        container.SetLineSlope(container.LineSlope);
                    }

                    // The position vector is zero and only the width delta is recorded.
                    ResizeCommand resizeCommand = new ResizeCommand(container, new Vector(0, 0), new Vector(widthDelta, 0), false);
                    batchCommand.AddCommand(resizeCommand);
                }
            }

            AddUndoCommand(batchCommand);
        }

        /// <summary>
        /// Same absolute scheme as ApplyWidthProperty, applied to height: each container's delta is
        /// measured from its own height.
        /// </summary>
        private void ApplyHeightProperty()
        {
            if (!_enableApplyingSettings)
            {
                return;
            }

            BatchCommand batchCommand = new BatchCommand();
            double heightDelta = 0;
            
            foreach (ContainerControl container in _selectedContainers)
            {
                heightDelta = Conversion.StringToDouble(_heightTextBox.Text, container.Height) - container.Height;
                container.Height = container.Height + heightDelta;

                if (heightDelta != 0)
                {
                    if (container.Type == ContainerControl.Types.Line)
                    {
                        container.SetLineSlope(container.LineSlope);
                    }

                    ResizeCommand resizeCommand = new ResizeCommand(container, new Vector(0, 0), new Vector(0, heightDelta), false);
                    batchCommand.AddCommand(resizeCommand);
                }
            }

            AddUndoCommand(batchCommand);
        }
        
        #endregion

        #region ---------- Appearance Properties ----------

        /// <summary>
        /// The chosen background color goes to every selected container, whatever its type.
        /// </summary>
        private void _backgroundColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.BackgroundColor = _backgroundColorPicker.SelectedColor;
			}
		}

		private void _lineColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.LineColor = _lineColorPicker.SelectedColor;
			}
		}

		private void _lineThicknessSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
            if (!_enableApplyingSettings || _lineThicknessSpinner.Value == null)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.LineThickness = (int)_lineThicknessSpinner.Value;
			}
		}

		/// <summary>
		/// The selected LineStyle's Type is written to all selected containers.
		/// </summary>
		private void _lineStyleComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            LineStyle lineStyle = _lineStyleComboBox.SelectedItem as LineStyle;

            foreach (ContainerControl container in _selectedContainers)
			{
				container.LineStyleType = lineStyle.Type;
			}
		}

		private void _cornerRadiusSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
            if (!_enableApplyingSettings || _cornerRadiusSpinner.Value == null)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.CornerRadius = (int)_cornerRadiusSpinner.Value;
			}
		}

		/// <summary>
		/// The angle is cast to int and set on every selected container.
		/// </summary>
		private void _angleSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
            if (!_enableApplyingSettings || _angleSpinner.Value == null)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.Angle = (int)_angleSpinner.Value;
			}
		}

        #endregion

        #region ---------- Text Properties ----------

        /// <summary>
        /// Text goes to the primary container only. For ListBox and ComboBox, the dialog result
        /// written into this box reaches the container through this handler.
        /// </summary>
        private void _textTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				if (container.IsPrimarySelected)
				{
					container.Text = _textTextBox.Text;
					break;
				}
			}
		}

        /// <summary>
        /// Only a read-only box, meaning a ListBox or ComboBox primary, opens the modal list-item
        /// editor owned by this control's window. OK writes CombinedItems into the box, while
        /// Cancel leaves it as it was; marking the event handled keeps the click from reaching the
        /// box.
        /// </summary>
        private void _textTextBox_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_textTextBox.IsReadOnly)
            {
                _listItemEditorWindow = new ListItemEditorWindow(_textTextBox.Text);
                _listItemEditorWindow.Owner = Window.GetWindow(this);

                if (_listItemEditorWindow.ShowDialog() == true) // User hit OK
                {
                    _textTextBox.Text = _listItemEditorWindow.CombinedItems;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// The format string is written to the primary container only.
        /// </summary>
        private void _formatTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				if (container.IsPrimarySelected)
				{
					container.Format = _formatTextBox.Text;
					break;
				}
			}
		}

        /// <summary>
        /// Every mouse press opens the modal format editor seeded with the current text; only OK
        /// replaces the text, and its TextChanged handler then passes the format to the primary
        /// container.
        /// </summary>
        private void _formatTextBox_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _formatEditorWindow = new FormatEditorWindow(_formatTextBox.Text);
            _formatEditorWindow.Owner = Window.GetWindow(this);

            if (_formatEditorWindow.ShowDialog() == true) // User hit OK
            {
                _formatTextBox.Text = _formatEditorWindow.Text;
            }

            e.Handled = true;
        }

        private void _textColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.TextColor = _textColorPicker.SelectedColor;
			}
		}

		/// <summary>
		/// The combo's selection is passed through the as cast and set on every selected container.
		/// </summary>
		private void _fontComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            FontFamily fontFamily = _fontComboBox.SelectedItem as FontFamily;

            foreach (ContainerControl container in _selectedContainers)
			{
				container.FontFamily_ = fontFamily;
			}
		}

		/// <summary>
		/// The spinner value is cast to int and set as the font size of every selected container.
		/// </summary>
		private void _fontSizeSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
            if (!_enableApplyingSettings || _fontSizeSpinner.Value == null)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.FontSize_ = (int)_fontSizeSpinner.Value;
			}
		}

		/// <summary>
		/// Each toggle has a Checked and an Unchecked handler that write true or false to every
		/// selected container.
		/// </summary>
		private void _boldToggleButton_Checked(object sender, RoutedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.IsBold = true;
			}
		}

		private void _boldToggleButton_Unchecked(object sender, RoutedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.IsBold = false;
			}
		}

		private void _italicsToggleButton_Checked(object sender, RoutedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.IsItalics = true;
			}
		}

		private void _italicsToggleButton_Unchecked(object sender, RoutedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.IsItalics = false;
			}
		}

		private void _underlineToggleButton_Checked(object sender, RoutedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.IsUnderlined = true;
			}
		}

		private void _underlineToggleButton_Unchecked(object sender, RoutedEventArgs e)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.IsUnderlined = false;
			}
		}

        /// <summary>
        /// Public entry for horizontal alignment. It sets every selected container, then raises the
        /// event so subscribers show the new value; calls made while the guard is off change
        /// nothing.
        /// </summary>
        public void AlignText(HorizontalAlignment alignment)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.HorizontalTextAlignment = alignment;
			}

            if (OnHorizontalTextAlignmentChanged != null)
			{
				OnHorizontalTextAlignmentChanged(alignment);
			}
		}

        /// <summary>
        /// Vertical counterpart of the overload above, with the same guard and the same event
        /// order.
        /// </summary>
        public void AlignText(VerticalAlignment alignment)
		{
            if (!_enableApplyingSettings)
            {
                return;
            }

            foreach (ContainerControl container in _selectedContainers)
			{
				container.VerticalTextAlignment = alignment;
			}

            if (OnVerticalTextAlignmentChanged != null)
			{
				OnVerticalTextAlignmentChanged(alignment);
			}
		}

        #endregion

        #region ---------- Image Properties ----------

        /// <summary>
        /// ShowDialog returns a nullable bool, and only true applies the choice. The chosen folder
        /// is stored in Settings.PictureDirectory so the next browse starts there. SetImagePath is
        /// called on every selected container, not only Image ones.
        /// </summary>
        private void _browseToImagePathButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.DefaultExt = ".png";
            dialog.Filter = "Image files (*.jpg, *.jpeg, *.png, *.bmp, *.gif) | *.jpg; *.jpeg; *.png; *.bmp; *.gif";
            dialog.InitialDirectory = Settings.PictureDirectory;

            bool? result = dialog.ShowDialog();

            if (result.HasValue)
            {
                if (result == true)
                {
                    string path = dialog.FileName;

                    _imagePathTextBox.Text = path;
                    Settings.PictureDirectory = System.IO.Path.GetDirectoryName(dialog.FileName);

                    foreach (ContainerControl container in _selectedContainers)
                    {
                        container.SetImagePath(path, true);
                    }
                }
            }
        }

        #endregion

        #region ---------- Misc Properties ----------

        /// <summary>
        /// The selected string is converted back with Default as the second argument and set on
        /// every selected container.
        /// </summary>
        private void _mobileKeyboardComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_enableApplyingSettings)
            {
                return;
            }

            MobileKeyboard keyboard = Conversion.StringToMobileKeyboard(_mobileKeyboardComboBox.SelectedItem as string, MobileKeyboard.Default);

            foreach (ContainerControl container in _selectedContainers)
            {
                container.MobileKeyboard = keyboard;
            }
        }

        #endregion

        #region ---------- Show/Hide Relevant Properties ----------

        /// <summary>
        /// The union must be rebuilt before the rows are sized from it.
        /// </summary>
        private void GetAndShowRelevantProperties()
        {
            GetRelevantProperties();
            ShowRelevantProperties();
        }

        /// <summary>
        /// Builds the union in first-seen order, with no duplicates. Types with no list contribute
        /// nothing. For example, an EditBox plus a Line gives the EditBox rows, including Custom
        /// and MobileKeyboard, followed by LineColor, LineThickness and LineStyle.
        /// </summary>
        private void GetRelevantProperties()
        {
            _relevantProperties.Clear();

            foreach (ContainerControl container in _selectedContainers)
            {
                List<Property> properties = GetRelevantProperties(container.Type);

                if (properties != null)
                {
                    foreach (Property property in properties)
                    {
                        if (!_relevantProperties.Contains(property))
                        {
                            _relevantProperties.Add(property);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rows are hidden by setting their height to 0, not by Visibility; each expander collapses
        /// when no row in its category is relevant.
        /// </summary>
        private void ShowRelevantProperties()
        {
            // General
            _generalExpander.Visibility = GetCategoryVisibility(Category.General);

            _nameRow.Height = GetRowHeight(Property.Name);
            _radioGroupRow.Height = GetRowHeight(Property.RadioGroup);
            _tabIndexRow.Height = GetRowHeight(Property.TabIndex);
            _requiredRow.Height = GetRowHeight(Property.Required);
            _readOnlyRow.Height = GetRowHeight(Property.ReadOnly);
            _visibilityRow.Height = GetRowHeight(Property.Visibility);

            // Layout
            _layoutExpander.Visibility = GetCategoryVisibility(Category.Layout);

            _xRow.Height = GetRowHeight(Property.X);
            _yRow.Height = GetRowHeight(Property.Y);
            _widthRow.Height = GetRowHeight(Property.Width);
            _heightRow.Height = GetRowHeight(Property.Height);

            // Appearance
            _appearanceExpander.Visibility = GetCategoryVisibility(Category.Appearance);

            _backgroundRow.Height = GetRowHeight(Property.Background);
            _lineColorRow.Height = GetRowHeight(Property.LineColor);
            _lineThicknessRow.Height = GetRowHeight(Property.LineThickness);
            _lineStyleRow.Height = GetRowHeight(Property.LineStyle);
            _cornerRadiusRow.Height = GetRowHeight(Property.CornerRadius);
            _angleRow.Height = GetRowHeight(Property.Angle);

            // Text
            _textExpander.Visibility = GetCategoryVisibility(Category.Text);

            _textRow.Height = GetRowHeight(Property.Text);
            _customRow.Height = GetRowHeight(Property.Custom);
            _textColorRow.Height = GetRowHeight(Property.TextColor);
            _fontRow.Height = GetRowHeight(Property.Font);
            _fontSizeRow.Height = GetRowHeight(Property.FontSize);
            _fontStyleRow.Height = GetRowHeight(Property.FontStyle);

            // Image
            _imageExpander.Visibility = GetCategoryVisibility(Category.Image);

            _imagePathRow.Height = GetRowHeight(Property.ImagePath);

            // Misc
            _miscExpander.Visibility = GetCategoryVisibility(Category.Misc);

            _mobileKeyboardRow.Height = GetRowHeight(Property.MobileKeyboard);
        }

        /// <summary>
        /// Auto height sizes a relevant row to its content, and 0 hides it while keeping it in the
        /// grid.
        /// </summary>
        private GridLength GetRowHeight(Property property)
        {
            if (_relevantProperties.Contains(property))
            {
                return new GridLength(1, GridUnitType.Auto);
            }
            else
            {
                return new GridLength(0);
            }
        }

        /// <summary>
        /// For a lone Line, Appearance is visible through LineColor, while Text, Image and Misc
        /// collapse because none of their properties are relevant. An unknown category yields
        /// Collapsed.
        /// </summary>
        private Visibility GetCategoryVisibility(Category category)
        {
            List<Property> categoryProperties = GetCategoryProperties(category);

            if (categoryProperties != null)
            {
                foreach (Property property in categoryProperties)
                {
                    if (_relevantProperties.Contains(property))
                    {
                        return Visibility.Visible;
                    }
                }
            }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// Returns null for a category with no list, which GetCategoryVisibility treats as having
        /// no relevant rows.
        /// </summary>
        private List<Property> GetCategoryProperties(Category category)
        {
            switch (category)
            {
                case Category.General:
                    return _generalProperties;

                case Category.Layout:
                    return _layoutProperties;

                case Category.Appearance:
                    return _appearanceProperties;

                case Category.Text:
                    return _textProperties;

                case Category.Image:
                    return _imageCategoryProperties;

                case Category.Misc:
                    return _miscProperties;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Container types not listed return null, and GetRelevantProperties skips them.
        /// </summary>
        private List<Property> GetRelevantProperties(ContainerControl.Types controlType)
        {
            switch (controlType)
            {
                case ContainerControl.Types.CheckBox:
                    return _checkBoxProperties;

                case ContainerControl.Types.ComboBox:
                    return _comboBoxProperties;

                case ContainerControl.Types.DateTimePicker:
                    return _dateTimePickerProperties;

                case ContainerControl.Types.EditBox:
                    return _editBoxProperties;

                case ContainerControl.Types.Image:
                    return _imageControlProperties;

                case ContainerControl.Types.Label:
                    return _labelProperties;

                case ContainerControl.Types.Line:
                    return _lineProperties;

                case ContainerControl.Types.ListBox:
                    return _listBoxProperties;

                case ContainerControl.Types.RadioButton:
                    return _radioButtonProperties;

                case ContainerControl.Types.Rectangle:
                    return _rectangleProperties;

                case ContainerControl.Types.TextBox:
                    return _textBoxProperties;

                default:
                    return null;
            }
        }

        #endregion

    }
}
