namespace Telranor.Forms.Mobile {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Shows the form's containers one below the other in mobile order, each with its type's
    /// template. A label that a control names as its label is shown as linked to it, and that is
    /// kept current while containers move.
    /// </summary>
    public partial class MobilePreviewWindow : Window {
        private readonly FormControl _formControl;
        private readonly List<MobileContainer> _mobileContainers;

        public MobilePreviewWindow(FormControl formControl) {
            InitializeComponent();
            _formControl = formControl;

            _mobileContainers = formControl.Containers
                .OrderBy(c => c.MobileOrder)
                .ThenBy(c => c.Top)
                .ThenBy(c => c.Left)
                .Select(c => new MobileContainer(c))
                .ToList();
            UpdateLinkedLabels();
            _itemsControl.ItemsSource = _mobileContainers;

            _formControl.OnDraggedContainer += _formControl_OnDraggedContainer;
        }

        private void UpdateLinkedLabels() {
            var labelNames = new HashSet<string>(_mobileContainers.Where(m => m.IsLabelable()).Select(m => m.Container.LabelName));
            foreach (MobileContainer mobileContainer in _mobileContainers.Where(m => m.IsLabel())) {
                mobileContainer.IsLinkedLabel = labelNames.Contains(mobileContainer.FieldName);
            }
        }

        private void _formControl_OnDraggedContainer(ContainerControl container) {
            UpdateLinkedLabels();
        }

        protected override void OnClosed(EventArgs e) {
            _formControl.OnDraggedContainer -= _formControl_OnDraggedContainer;
            base.OnClosed(e);
        }
    }
}
