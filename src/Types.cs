/*
 * Declares plain enums and delegate signatures with no behaviour of their own. System.Windows is
 * imported only for the HorizontalAlignment and VerticalAlignment parameters of the two text
 * alignment handlers.
 */
using System.Windows;

namespace Telranor.Forms
{
	public enum SelectionStates { Unselected, PrimarySelected, SecondarySelected }

	public enum ThumbLocations { None, TopLeft, Top, TopRight, Right, BottomRight, Bottom, BottomLeft, Left }

	public enum Directions { Left, Up, Right, Down }

	public enum Alignments { LeftEdge, HorizontalCenter, RightEdge, TopEdge, VerticalCenter, BottomEdge, Width, Height, Size }

	public enum LineSlopes { Rising, Falling }

	public enum NavigationModes { Disabled }

	/// <summary>
	/// Conversion.StringToMobileKeyboard matches these names case-sensitively and falls back to
	/// Default, as ConversionTests shows with "numeric".
	/// </summary>
	public enum MobileKeyboard { Default, Alphanumeric, Numeric, Handwriting }

	public enum CursorTypes { Arrow, OpenedHand, ClosedHand }

	public enum VisibilityModes { Visible, Hidden }

	/// <summary>
	/// DesignTime is the only mode, and Settings.Mode always returns it.
	/// </summary>
	public enum ApplicationModes { DesignTime }

	public delegate void ContainerHandler(ContainerControl container);

	public delegate void IsDirtyHandler(bool isDirty);

	public delegate void OnAddedPageHandler();

	public delegate void OnDeletedPageHandler();

	public delegate void OnAddUndoCommandHandler(Undo.ICommand command);

	public delegate void OnApplyNamePropertyHandler(ContainerControl container, string name);

	public delegate void OnHorizontalTextAlignmentHandler(HorizontalAlignment alignment);

	public delegate void OnVerticalTextAlignmentHandler(VerticalAlignment alignment);
}
