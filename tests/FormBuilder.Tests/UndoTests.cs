/*
 * Tests Manager's undo and redo stacks using Step, a command that only logs its calls, so the log
 * shows call order. The tests check that undo walks back from the newest command and redo replays
 * it. They also check that a new command clears redo while an empty batch does not, and that
 * history is capped so the oldest commands fall off.
 */
using System.Collections.Generic;
using Telranor.Forms.Undo;
using Xunit;

namespace Telranor.Forms.Tests
{
	public class UndoTests
	{
		private class Step : ICommand
		{
			private readonly string _name;
			private readonly List<string> _log;

			public Step(string name, List<string> log)
			{
				_name = name;
				_log = log;
			}

			public void Execute() { _log.Add("do " + _name); }
			public void UnExecute() { _log.Add("undo " + _name); }
			/// <summary>
			/// Each step counts as one change, which keeps the empty batch's count apart from a
			/// real step's.
			/// </summary>
			public int Count { get { return 1; } }
		}

		[Fact]
		public void UndoAndRedoReplayInStackOrder()
		{
			var log = new List<string>();
			var manager = new Manager();
			manager.AddCommand(new Step("a", log));
			manager.AddCommand(new Step("b", log));

			manager.Undo(2);
			manager.Redo();

			// AddCommand does not execute the step, so the log holds only the undo and redo calls.
			// Redo brings back a first, leaving b still redoable.
			Assert.Equal(new[] { "undo b", "undo a", "do a" }, log);
			Assert.True(manager.IsRedoAvailable());
		}

		[Fact]
		public void NewCommandClearsRedoAndEmptyBatchIsDropped()
		{
			var log = new List<string>();
			var manager = new Manager();
			manager.AddCommand(new Step("a", log));
			manager.Undo();
			manager.AddCommand(new BatchCommand());
			// The empty batch is dropped, so adding it leaves the undone a redoable.
			Assert.True(manager.IsRedoAvailable());

			manager.AddCommand(new Step("b", log));
			Assert.False(manager.IsRedoAvailable());
		}

		[Fact]
		public void BatchUndoesInReverseAndHistoryIsCapped()
		{
			var log = new List<string>();
			var manager = new Manager();
			var batch = new BatchCommand();
			batch.AddCommand(new Step("a", log));
			batch.AddCommand(new Step("b", log));
			manager.AddCommand(batch);
			for (int i = 0; i < 100; i++)
				manager.AddCommand(new Step(i.ToString(), log));

			// Asking for 101 undoes only the 100 steps still held.
			manager.Undo(101);

			// The batch was pushed out by the hundred newer steps, so it is never undone.
			Assert.Equal(100, log.Count);
			Assert.DoesNotContain("undo a", log);
			// Undoing the batch directly shows it reverses its steps, the last one added first.
			batch.UnExecute();
			Assert.Equal(new[] { "undo b", "undo a" }, log.GetRange(100, 2));
		}
	}
}
