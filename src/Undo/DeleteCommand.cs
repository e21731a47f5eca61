/*
 * Removes a control from a canvas, and on undo puts it back. The control goes to the end of
 * Children, not back to its former index. The Contains check means a control already on the canvas
 * is not added a second time.
 */
namespace Telranor.Forms.Undo {
    using System.Windows.Controls;

    internal class DeleteCommand : ICommand {
        private Canvas _canvas;
        private UserControl _control;

        public DeleteCommand(Canvas canvas, UserControl control) {
            _canvas = canvas;
            _control = control;
        }

        public void Execute() {
            _canvas.Children.Remove(_control);
        }

        public void UnExecute() {
            if (!_canvas.Children.Contains(_control)) {
                _canvas.Children.Add(_control);
            }
        }
        public int Count {
            get {
                return 1;
            }
        }
    }
}
