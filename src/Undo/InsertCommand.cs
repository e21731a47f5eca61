/*
 * Adds a control to a canvas, and on undo removes it again. The Contains check keeps a repeated
 * Execute from adding the same control twice.
 */
namespace Telranor.Forms.Undo {
    using System.Windows.Controls;

    internal class InsertCommand : ICommand {
        private Canvas _canvas;
        private UserControl _control;

        public InsertCommand(Canvas canvas, UserControl control) {
            _canvas = canvas;
            _control = control;
        }

        public void Execute() {
            if (!_canvas.Children.Contains(_control)) {
                _canvas.Children.Add(_control);
            }
        }

        public void UnExecute() {
            _canvas.Children.Remove(_control);
        }

        public int Count {
            get {
                return 1;
            }
        }
    }
}
