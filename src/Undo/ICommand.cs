namespace Telranor.Forms.Undo {

    /// <summary>
    /// One undoable step: Execute does it, UnExecute reverses it, Count is how many changes it holds.
    /// </summary>
    public interface ICommand {
        void Execute();
        void UnExecute();
        int Count { get; }
    }
}
