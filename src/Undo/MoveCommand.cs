/*
 * Moves a container by a stored offset. Execute adds it to TopLeft and UnExecute subtracts it, so
 * each pair returns the container to where it started. For example, an offset of (10, -5) moves it
 * 10 right and 5 up.
 */
namespace Telranor.Forms.Undo {
    using System.Windows;

    internal class MoveCommand : ICommand {
        private ContainerControl _container;
        private Vector _offset;

        public MoveCommand(ContainerControl container, Vector offset) {
            _container = container;
            _offset = offset;
        }

        public void Execute() {
            // DragDelta is cumulative (vs. incremental) so we need to add our commands.
            _container.MoveTo(_container.TopLeft + _offset);
        }

        public void UnExecute() {
            _container.MoveTo(_container.TopLeft - _offset);
        }
        public int Count {
            get {
                return 1;
            }
        }
    }
}
