using System.Windows;
using System.Windows.Controls;

namespace Telranor.Forms
{
	/// <summary>
	/// A blank page on the form canvas. Containers are not children of the page; they lie on the
	/// same canvas above it, and FormControl finds them by position.
	/// </summary>
	public partial class PageControl : UserControl
	{
		public PageControl()
		{
			InitializeComponent();
		}

		public double Top
		{
			get { return Canvas.GetTop(this); }
			set { Canvas.SetTop(this, value); }
		}

		public void SetGridSize(Size size)
		{
			_snapGridControl.SetGridSize(size);
		}

		public void ShowGrid(bool show)
		{
			_snapGridControl.Visibility = show ? Visibility.Visible : Visibility.Hidden;
		}
	}
}
