using System.Windows;
using System.Windows.Input;

/// <summary>
/// A class useful for changing cursors through code instead of XAML.
/// </summary>
namespace Telranor.Forms
{
	/// <summary>
	/// Initialize must run before the hand cursors are used. Until then both are null.
	/// </summary>
	public static class CursorHelper
	{
		public static Cursor _openedHandCursor;
		public static Cursor _closedHandCursor;

		public static void Initialize()
		{
			_openedHandCursor = GetCursor("opened_hand.cur");
			_closedHandCursor = GetCursor("closed_hand.cur");
		}

		public static void SetCursor(FrameworkElement element, CursorTypes cursorType)
		{
			switch (cursorType)
			{
				case CursorTypes.Arrow:
					element.Cursor = Cursors.Arrow;
					break;
				case CursorTypes.OpenedHand:
					element.Cursor = _openedHandCursor;
					break;
				case CursorTypes.ClosedHand:
					element.Cursor = _closedHandCursor;
					break;
			}
		}

		static Cursor GetCursor(string resourceName)
		{
			// Loaded as an application resource from the Resources/Cursors folder.
			// The cursor reads the whole stream when it is made, so the stream is closed after.
			using (System.IO.Stream stream = Application.GetResourceStream(new System.Uri("\\Resources\\Cursors\\" + resourceName, System.UriKind.Relative)).Stream)
			{
				return new Cursor(stream);
			}
		}
	}
}
