/*
 * Groups several commands into one undo step. Execute runs the children in the order they were
 * added, and UnExecute reverses them from last to first, so each child is undone against the state
 * its later siblings left behind. Count is the number of children, so an empty batch reports 0.
 */
namespace Telranor.Forms.Undo {
    using System.Collections.Generic;

    internal class BatchCommand : ICommand {
        private List<ICommand> _commands;

        public BatchCommand() {
            _commands = new List<ICommand>();
        }

        public void AddCommand(ICommand command) {
            _commands.Add(command);
        }

        public void Execute() {
            foreach (ICommand command in _commands) {
                command.Execute();
            }
        }

        public void UnExecute() {
            // For example, with A, B and C added, this calls C, then B, then A.
            for (int i = _commands.Count - 1; i >= 0; i--) {
                _commands[i].UnExecute();
            }
        }

        public int Count {
            get {
                return _commands.Count;
            }
        }
    }
}
