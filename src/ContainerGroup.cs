using System.Collections.Generic;
using System.Windows;

namespace Telranor.Forms
{
	internal class ContainerGroupItem
	{
		/// <summary>
		/// Where the container goes relative to the previous item: Top is the first item and
		/// the primary selection, Bottom is below the previous item and Right beside it.
		/// </summary>
		public enum RelativeLocations
		{
			Top,
			Bottom,
			Right
		}

		public ContainerControl Container { get; set; }
		public RelativeLocations RelativeLocation { get; set; }

		public ContainerGroupItem(ContainerControl container, RelativeLocations relativeLocation)
		{
			Container = container;
			RelativeLocation = relativeLocation;
		}
	}

	/// <summary>
	/// The containers that one drop from the palette creates: a control with its label, or a
	/// label with one check box or radio button per item below it.
	/// </summary>
	internal class ContainerGroup
	{
		private readonly ContainerFactory _containerFactory;

		public List<ContainerGroupItem> Items { get; } = new List<ContainerGroupItem>();

		/// <summary>
		/// The text entered in the wizard: the label text, or the item text of a single check
		/// box or radio button. Empty for types that need no wizard.
		/// </summary>
		public string LabelText { get; private set; } = "";

		public ContainerGroup(ContainerFactory containerFactory)
		{
			_containerFactory = containerFactory;
		}

		/// <summary>
		/// Returns false when the user cancels the wizard, or when the type has no container.
		/// </summary>
		public bool CreateContainers(ContainerControl.Types type)
		{
			switch (type)
			{
				case ContainerControl.Types.CheckBoxGroup:
				case ContainerControl.Types.RadioButtonGroup:
				case ContainerControl.Types.ComboBox:
				case ContainerControl.Types.ListBox:
					return CreateItemsContainers(type);

				case ContainerControl.Types.CheckBox:
				case ContainerControl.Types.DateTimePicker:
				case ContainerControl.Types.EditBox:
				case ContainerControl.Types.Label:
				case ContainerControl.Types.RadioButton:
					return CreateTextContainers(type);

				default:
					ContainerControl container = _containerFactory.CreateContainer(type);
					if (container == null)
					{
						return false;
					}
					Add(container, ContainerGroupItem.RelativeLocations.Top);
					return true;
			}
		}

		bool CreateTextContainers(ContainerControl.Types type)
		{
			TextWizardWindow textWizardWindow = new TextWizardWindow(type) { Owner = Application.Current.MainWindow };
			if (textWizardWindow.ShowDialog() != true)
			{
				return false;
			}
			LabelText = textWizardWindow.Text;

			switch (type)
			{
				case ContainerControl.Types.CheckBox:
					Add(_containerFactory.CreateCheckBoxContainer(LabelText), ContainerGroupItem.RelativeLocations.Top);
					break;
				case ContainerControl.Types.RadioButton:
					Add(_containerFactory.CreateRadioButtonContainer(LabelText), ContainerGroupItem.RelativeLocations.Top);
					break;
				case ContainerControl.Types.Label:
					Add(_containerFactory.CreateLabelContainer(LabelText), ContainerGroupItem.RelativeLocations.Top);
					break;
				case ContainerControl.Types.DateTimePicker:
					Add(_containerFactory.CreateLabelContainer(LabelText), ContainerGroupItem.RelativeLocations.Top);
					Add(_containerFactory.CreateDateTimePickerContainer(), ContainerGroupItem.RelativeLocations.Right);
					break;
				case ContainerControl.Types.EditBox:
					Add(_containerFactory.CreateLabelContainer(LabelText), ContainerGroupItem.RelativeLocations.Top);
					Add(_containerFactory.CreateEditBoxContainer(), ContainerGroupItem.RelativeLocations.Right);
					break;
			}

			return true;
		}

		bool CreateItemsContainers(ContainerControl.Types type)
		{
			ItemsWizardWindow itemsWizardWindow = new ItemsWizardWindow { Owner = Application.Current.MainWindow };
			// The wizard starts with an empty label box; "Items:" is the default text that
			// FormControl replaces by a default name.
			itemsWizardWindow._labelTextBox.Text = "Items:";
			if (itemsWizardWindow.ShowDialog() != true)
			{
				return false;
			}
			LabelText = itemsWizardWindow.LabelText;
			List<string> items = itemsWizardWindow.ItemList;

			Add(_containerFactory.CreateLabelContainer(LabelText), ContainerGroupItem.RelativeLocations.Top);
			switch (type)
			{
				case ContainerControl.Types.CheckBoxGroup:
					foreach (string item in items)
					{
						Add(_containerFactory.CreateCheckBoxContainer(item), ContainerGroupItem.RelativeLocations.Bottom);
					}
					break;
				case ContainerControl.Types.RadioButtonGroup:
					foreach (string item in items)
					{
						Add(_containerFactory.CreateRadioButtonContainer(item), ContainerGroupItem.RelativeLocations.Bottom);
					}
					break;
				case ContainerControl.Types.ComboBox:
					Add(_containerFactory.CreateComboBoxContainer(items, -1), ContainerGroupItem.RelativeLocations.Right);
					break;
				case ContainerControl.Types.ListBox:
					Add(_containerFactory.CreateListBoxContainer(items, -1), ContainerGroupItem.RelativeLocations.Right);
					break;
			}

			return true;
		}

		void Add(ContainerControl container, ContainerGroupItem.RelativeLocations relativeLocation)
		{
			Items.Add(new ContainerGroupItem(container, relativeLocation));
		}
	}
}
