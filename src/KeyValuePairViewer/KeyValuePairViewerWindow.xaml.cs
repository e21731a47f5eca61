namespace Telranor.Forms.KeyValuePairViewer {
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Linq;
    using System.Text.RegularExpressions;

    public partial class KeyValuePairViewerWindow : Window {
        /// <summary>
        /// Expression rows for the lower list, one per control plus one per combo box item.
        /// </summary>
        public ObservableCollection<ExpressionInfo> ExpressionInfos { get; } = new ObservableCollection<ExpressionInfo>();
        /// <summary>
        /// Filled in the constructor; the grid binds to it through the DataContext.
        /// </summary>
        public ObservableCollection<KeyInfo> KeyInfos { get; } = new ObservableCollection<KeyInfo>();

        public KeyValuePairViewerWindow(IEnumerable<ContainerControl> containers) {
            // We must initialize the component first so our control references are
            // set by WPF. Not sure why this is not done in the parent constructor
            // before running our additional code, but do as WPF expects...
            InitializeComponent();
            // Set after InitializeComponent so the bindings in the window resolve against this
            // window.
            DataContext = this;

            // Collection of all keys found in all expressions in the form.
            var allKeys = new List<KeyInfo>();

            // Iterate over each control that can contain expressions.
            foreach (var control in containers) {
                // Extract all keys in the top-level VisibilityExpression.
                foreach (var key in ExtractKeyNames(control.VisibilityExpression)) {
                    // A key used more than once in one expression is added once per use, so a
                    // control name can repeat in the grouped list.
                    allKeys.Add(new KeyInfo {
                        KeyName = key,
                        ControlName = control.FieldName
                    });
                }

                // If this is a ComboBox, extract the expressions associated with each item.
                if (control.Type == ContainerControl.Types.ComboBox) {
                    // Show which control the combo box item VisibilityExpression applies to. We
                    // won't show the SelectedExpression since that sets a field outside the expression.
                    foreach (var item in control.ComboBoxItems) {
                        foreach (var key in ExtractKeyNames(item.VisibilityExpression)) {
                            // Combo box items are named Field__ItemText, for example City__Paris.
                            allKeys.Add(new KeyInfo {
                                KeyName = key,
                                ControlName = $"{control.FieldName}__{item.Text}"
                            });
                        }
                    }

                    // Show where the combo box item SelectedExpression originates since this can
                    // have cascading effects and appear to be a mysterious set of circumstances to
                    // the user if it goes unnoticed.
                    foreach (var item in control.ComboBoxItems) {
                        foreach (var key in ExtractKeyNames(item.SelectedExpression)) {
                            allKeys.Add(new KeyInfo {
                                KeyName = key,
                                ControlName = $"{control.FieldName}__{item.Text}"
                            });
                        }
                    }
                }
            }

            // Group keys using LINQ in memory.
            var keysGrouped = allKeys.GroupBy(
              k => k.KeyName,
              k => k.ControlName,
              (key, group) => new KeyInfo {
                  KeyName = key,
                  ControlNames = string.Join(",", group)
              });

            // Add to the bound collection, sorted by KeyName.
            foreach (var keyInfo in keysGrouped.OrderBy(k => k.KeyName)) {
                KeyInfos.Add(keyInfo);
            }

            // Extract all control expressions.
            foreach (var control in containers) {
                // Every control gets a row, even when it has no visibility expression.
                ExpressionInfos.Add(new ExpressionInfo {
                    ControlName = control.FieldName,
                    VisibilityExpression = control.VisibilityExpression
                });

                // Break ComboBoxes into their own expression elements, since they're easier
                // to treat as independent units.
                if (control.Type == ContainerControl.Types.ComboBox) {
                    foreach (var item in control.ComboBoxItems) {
                        ExpressionInfos.Add(new ExpressionInfo {
                            ControlName = $"{control.FieldName}__{item.Text}",
                            VisibilityExpression = item.VisibilityExpression,
                            SelectionExpression = item.SelectedExpression
                        });
                    }
                }
            }
        }

        // Extracts all items embedded in curly braces {}.
        private List<string> ExtractKeyNames(string text) {
            // Returns an empty list for null or empty text.
            var keys = new List<string>();

            if (string.IsNullOrEmpty(text)) return keys;

            // See http://regexhero.net/tester/?ID=1db2f667-d562-4904-8854-1474012f15ba
            // for testing and playing around.
            var regex = new Regex(@"\{(.*?)\}");

            foreach (Match m in regex.Matches(text)) {
                // Get the first matching group as we're interested in the value inside the curly braces,
                // and not the curly braces themselves.
                string key = m.Groups[1].Value;
                keys.Add(key);
            }

            return keys;
        }

        private void _expressionInfoListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {

        }

        private void _keyListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {

        }
    }
}
