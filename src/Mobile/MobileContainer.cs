/*
 * Wraps a ContainerControl so a mobile layout can bind to it. Text, ToolTip and FieldName are
 * worked out from the wrapped control on every read, so they never raise change notifications.
 * IsLinkedLabel is the one stored, writable value, and it raises PropertyChanged when it actually
 * changes. IsLabelable and IsLabel sort the wrapped control by its type.
 */
namespace Telranor.Forms.Mobile {
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class MobileContainer : INotifyPropertyChanged {
        private bool _isLinkedLabel;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the IsLinkedLabel setter
        /// raises the event as "IsLinkedLabel".
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ContainerControl Container { get; private set; }

        #region Bindable Properties
        public bool IsLinkedLabel {
            get {
                return _isLinkedLabel;
            }
            set {
                // Setting the same value again raises nothing, so listeners hear only real
                // changes.
                if (value != _isLinkedLabel) {
                    _isLinkedLabel = value;
                    OnPropertyChanged();
                }
            }
        }

        public string ToolTip {
            get {
                return GetToolTip();
            }
        }

        private string GetToolTip() {
            return "Control Name: " + Container.FieldName;
        }

        public string Text {
            get {
                return GetText();
            }
        }

        private string GetText() {
            // For EditBoxes, show some dummy text if no text is defined.
            if (Container.Type == ContainerControl.Types.EditBox) {
                // An EditBox whose text is null, empty or whitespace shows "Enter Text" instead.
                // Every other type returns Container.Text as it is, even when it is null.
                if (!string.IsNullOrWhiteSpace(Container.Text))
                    return Container.Text;
                else
                    return "Enter Text";
            } else {
                return Container.Text;
            }
        }

        public string FieldName {
            get {
                return Container.FieldName;
            }
        }
        #endregion

        /// <summary>
        /// Every getter dereferences Container, so a null container makes them throw on first use.
        /// </summary>
        public MobileContainer(ContainerControl container) {
            Container = container;
        }

        /// <summary>
        /// Returns true for the eight input types listed. Label, Image, TextBox, Undefined and any
        /// other type fall through to false.
        /// </summary>
        public bool IsLabelable() {
            switch (Container.Type) {
                case ContainerControl.Types.CheckBox:
                case ContainerControl.Types.CheckBoxGroup:
                case ContainerControl.Types.ComboBox:
                case ContainerControl.Types.DateTimePicker:
                case ContainerControl.Types.EditBox:
                case ContainerControl.Types.ListBox:
                case ContainerControl.Types.RadioButton:
                case ContainerControl.Types.RadioButtonGroup:
                    return true;
                case ContainerControl.Types.Undefined:
                case ContainerControl.Types.TextBox:
                default:
                    return false;
            }
        }

        public bool IsLabel() {
            return Container.Type == ContainerControl.Types.Label;
        }
    }
}
