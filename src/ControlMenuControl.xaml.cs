/*
 * Shows the palette of control types and lets the user drag one onto the form. The constructor
 * binds the view to itself and fills an observable collection with one ControlItem per type, whose
 * name and image come from ContainerControl. Pressing the left button stores the start point. Once
 * a move with the button held passes the system drag distance, the item under that start point is
 * found and its type name is sent as text in a copy drag.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranor.Forms
{
	public class ControlItem
	{
		public ContainerControl.Types Type { get; set; }
		public string FriendlyName { get; set; }
		public string MenuImagePath { get; set; }

		public ControlItem(ContainerControl.Types type)
		{
			Initialize(type);
		}

		void Initialize(ContainerControl.Types type)
		{
			Type = type;
			FriendlyName = ContainerControl.TypeToFriendlyName(type);
			MenuImagePath = ContainerControl.TypeToFriendlyImage(type);
		}
	}

	public partial class ControlMenuControl : UserControl
	{
		public ObservableCollection<ControlItem> ControlItems { get { return _controlItems; } }
		private ObservableCollection<ControlItem> _controlItems = new ObservableCollection<ControlItem>();

		/// <summary>
		/// True only while DoDragDrop runs, so moves during a drag do not start another one.
		/// </summary>
		bool _isDragging = false;
		Point _dragStart = new Point();

		/// <summary>
		/// Control Menu Constructor.
		/// </summary>
		public ControlMenuControl()
		{
			InitializeComponent();

			//Set data context.
			this.DataContext = this;

			//Fill in the control types.
			_controlItems.Add(new ControlItem(ContainerControl.Types.CheckBoxGroup));
			_controlItems.Add(new ControlItem(ContainerControl.Types.CheckBox));
			_controlItems.Add(new ControlItem(ContainerControl.Types.ComboBox));
			_controlItems.Add(new ControlItem(ContainerControl.Types.DateTimePicker));
			_controlItems.Add(new ControlItem(ContainerControl.Types.EditBox));
			_controlItems.Add(new ControlItem(ContainerControl.Types.Label));
			_controlItems.Add(new ControlItem(ContainerControl.Types.Line));
			_controlItems.Add(new ControlItem(ContainerControl.Types.ListBox));
			_controlItems.Add(new ControlItem(ContainerControl.Types.Image));
			_controlItems.Add(new ControlItem(ContainerControl.Types.RadioButtonGroup));
			_controlItems.Add(new ControlItem(ContainerControl.Types.RadioButton));
			_controlItems.Add(new ControlItem(ContainerControl.Types.Rectangle));
			_controlItems.Add(new ControlItem(ContainerControl.Types.TextBox));

			_listBox.PreviewMouseLeftButtonDown += _listBox_PreviewMouseLeftButtonDown;
			_listBox.PreviewMouseMove += _listBox_PreviewMouseMove;
		}

		private void _listBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_dragStart = e.GetPosition(this);
		}

		private void _listBox_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed && !_isDragging)
			{
				Point position = e.GetPosition(this);

				// Either axis past its threshold is enough; with a threshold of 4, a 5-unit move
				// to the right starts the drag.
				if (Math.Abs(position.X - _dragStart.X) > SystemParameters.MinimumHorizontalDragDistance ||
					Math.Abs(position.Y - _dragStart.Y) > SystemParameters.MinimumVerticalDragDistance)
				{
					StartDrag();
				}
			}
		}

		void StartDrag()
		{
			// Uses the press point, not the current one, so the item dragged is the one pressed
			// even if the pointer has since moved onto a neighbour.
			ControlItem controlItem = GetClickedListItem(_listBox, TranslatePoint(_dragStart, _listBox)) as ControlItem;
			if (controlItem == null)
			{
				return;
			}

			_isDragging = true;
			DataObject data = new DataObject(DataFormats.Text.ToString(), controlItem.Type.ToString());
			// DoDragDrop blocks until the drop ends, so the flag is cleared only afterwards.
			DragDrop.DoDragDrop(_listBox, data, DragDropEffects.Copy);
			_isDragging = false;
		}

		/// <summary>
		/// Hit-tests the point, then climbs the visual tree until an element is the container of an
		/// item. Reaching the list box itself, or hitting nothing, returns null.
		/// </summary>
		object GetClickedListItem(ListBox listBox, Point point)
		{
			UIElement element = listBox.InputHitTest(point) as UIElement;
			if (element != null)
			{
				object data = DependencyProperty.UnsetValue;
				while (data == DependencyProperty.UnsetValue)
				{
					data = listBox.ItemContainerGenerator.ItemFromContainer(element);

					if (data == DependencyProperty.UnsetValue)
					{
						element = System.Windows.Media.VisualTreeHelper.GetParent(element) as UIElement;
					}

					if (element == listBox)
					{
						return null;
					}
				}

				if (data != DependencyProperty.UnsetValue)
				{
					return data;
				}
			}

			return null;
		}
	}
}
