/*
 * Shows the snap grid pattern through a rectangle and a visual brush; SetGridSize resizes the
 * rectangle and sets both brush rectangles to the requested cell size.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranor.Forms
{
    public partial class SnapGridControl
    {
        public SnapGridControl()
        {
            InitializeComponent();
        }

        public void SetGridSize(Size size)
        {
            _rectangle.Width = size.Width;
            _rectangle.Height = size.Height;

            _visualBrush.Viewport = new Rect(0, 0, size.Width, size.Height);
            _visualBrush.Viewbox = new Rect(0, 0, size.Width, size.Height);
        }
    }
}
