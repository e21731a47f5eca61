namespace Telranor.Forms.Mobile {
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Picks the mobile preview template by control type, with linked and stand-alone labels
    /// templated differently.
    /// </summary>
    class ControlTemplateSelector : DataTemplateSelector{
        public DataTemplate CheckBoxTemplate { get; set; }
        public DataTemplate ComboBoxTemplate { get; set; }
        public DataTemplate DateTimePickerTemplate { get; set; }
        public DataTemplate EditBoxTemplate { get; set; }
        public DataTemplate ImageTemplate { get; set; }
        public DataTemplate LinkedLabelTemplate { get; set; }
        public DataTemplate StandAloneLabelTemplate { get; set; }
        public DataTemplate ListBoxTemplate { get; set; }
        public DataTemplate RadioButtonTemplate { get; set; }
        public DataTemplate TextBoxTemplate { get; set; }
        public DataTemplate DefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            var listBox = container as FrameworkElement;
            var mobileContainer = item as MobileContainer;

            // Items that are not MobileContainer, or a missing container element, go to the base
            // selector.
            if (mobileContainer != null && listBox != null) {

                // Register for the PropertyChanged events on label controls in case the
                // IsLinkedLabel property changes. This is necessary in case the user moves
                // a label away from or closer to its associated control, in which case we'll
                // need to change its template.
                if (mobileContainer.IsLabel()) {
                    // Remove ourselves when our control is notified of the change so we don't
                    // get called multiple times when the property changes.
                    PropertyChangedEventHandler handler = null;

                    // The handler unhooks itself on the first IsLinkedLabel change. Each template
                    // selection registers a new one, so handlers do not pile up.
                    handler = (object o, PropertyChangedEventArgs args) => {
                        if (args.PropertyName == "IsLinkedLabel") {
                            mobileContainer.PropertyChanged -= handler;

                            // Assumes the container is a ContentPresenter; any other element
                            // throws an InvalidCastException here.
                            var presenter = (ContentPresenter)container;
                            // Setting the selector to null and back forces WPF to select the
                            // template again, since reassigning the same selector would not
                            // trigger a refresh.
                            presenter.ContentTemplateSelector = null;
                            presenter.ContentTemplateSelector = this;
                        }
                    };

                    mobileContainer.PropertyChanged += handler;
                }

                // CheckBoxGroup and RadioButtonGroup reuse the single CheckBox and RadioButton
                // templates.
                switch (mobileContainer.Container.Type) {
                    case ContainerControl.Types.CheckBox:
                    case ContainerControl.Types.CheckBoxGroup:
                        return CheckBoxTemplate;
                    case ContainerControl.Types.ComboBox:
                        return ComboBoxTemplate;
                    case ContainerControl.Types.DateTimePicker:
                        return DateTimePickerTemplate;
                    case ContainerControl.Types.EditBox:
                        return EditBoxTemplate;
                    case ContainerControl.Types.Image:
                        return ImageTemplate;
                    case ContainerControl.Types.Label:
                        if (mobileContainer.IsLinkedLabel) {
                            return LinkedLabelTemplate;
                        } else {
                            return StandAloneLabelTemplate;
                        }
                    case ContainerControl.Types.ListBox:
                        return ListBoxTemplate;
                    case ContainerControl.Types.RadioButton:
                    case ContainerControl.Types.RadioButtonGroup:
                        return RadioButtonTemplate;
                    case ContainerControl.Types.TextBox:
                        return TextBoxTemplate;
                    // Undefined and any unlisted type get DefaultTemplate.
                    case ContainerControl.Types.Undefined:
                    default:
                        return DefaultTemplate;
                }
            } else {
                // Call the base class implementation of the template selector, which handles
                // some general default templates.
                return base.SelectTemplate(item, container);
            }
        }
    }
}
