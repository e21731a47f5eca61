/*
 * Keeps undo and redo history as two stacks of at most 100 commands each. AddCommand records a
 * command that has already been performed; it does not run it. Undo takes a command off the undo
 * stack, reverses it and moves it to redo, and Redo does the opposite.
 */
namespace Telranor.Forms.Undo {

    public class Manager {
        private LimitedStack<ICommand> _undoCommands;
        private LimitedStack<ICommand> _redoCommands;
        private const int UNDO_STACK_SIZE = 100;

        public Manager() {
            _undoCommands = new LimitedStack<ICommand>(UNDO_STACK_SIZE);
            _redoCommands = new LimitedStack<ICommand>(UNDO_STACK_SIZE);
        }

        // Reset this undo manager. Should be called whenever we load a new form.
        public void Reset() {
            _undoCommands.Clear();
            _redoCommands.Clear();
        }

        public void AddCommand(ICommand command) {
            // If no commands were added (e.g. no controls are selected), don't do anything.
            if (command.Count <= 0)
                return;

            // When the undo stack is full, this push discards the oldest entry.
            _undoCommands.Push(command);
            // A new action starts a fresh branch of history, so the commands that were undone can
            // no longer be redone.
            _redoCommands.Clear();
        }

        public bool IsUndoAvailable() {
            return (_undoCommands.Count > 0);
        }

        public bool IsRedoAvailable() {
            return (_redoCommands.Count > 0);
        }

        // Undo.
        public void Undo(int levels = 1) {
            // Levels beyond the available history are skipped without error. For example, Undo(5)
            // with 2 entries undoes 2, and zero or negative levels do nothing.
            for (int i = 0; i < levels; i++) {
                if (_undoCommands.Count > 0) {
                    var command = _undoCommands.Pop();
                    command.UnExecute();
                    _redoCommands.Push(command);
                }
            }
        }

        // Redo.
        public void Redo(int levels = 1) {
            // Like Undo, this stops quietly once the redo stack runs out.
            for (int i = 0; i < levels; i++) {
                if (_redoCommands.Count > 0) {
                    var command = _redoCommands.Pop();
                    command.Execute();
                    _undoCommands.Push(command);
                }
            }
        }
    }
}
