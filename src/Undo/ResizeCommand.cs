/*
 * Applies a resize as two offsets. The bottom-right offset changes Width and Height, and the
 * top-left offset changes Top and Left. Execute adds the offsets and UnExecute subtracts them in
 * the same order. For Line containers, the slope is also updated on both passes.
 */
namespace Telranor.Forms.Undo {
    using System;
    using System.Windows;

    internal class ResizeCommand : ICommand {
        private ContainerControl _container;
        private Vector _topLeftOffset;
        private Vector _bottomRightOffset;
        private bool _isLineSlopeFlipped;

        /// <summary>
        /// isLineSlopeFlipped says whether this resize turned the line over its diagonal, and it
        /// defaults to false.
        /// </summary>
        public ResizeCommand(ContainerControl container, Vector topLeftOffset, Vector bottomRightOffset, bool isLineSlopeFlipped = false) {
            _container = container;
            _topLeftOffset = topLeftOffset;
            _bottomRightOffset = bottomRightOffset;
            _isLineSlopeFlipped = isLineSlopeFlipped;
        }

        public void Execute() {
            // DragDelta is cumulative (vs. incremental) so we need to add our commands.
            _container.Width = Math.Max(0, _container.Width + _bottomRightOffset.X);
            _container.Height = Math.Max(0, _container.Height + _bottomRightOffset.Y);
            _container.Top = _container.Top + _topLeftOffset.Y;
            _container.Left = _container.Left + _topLeftOffset.X;

            // The slope is updated after the size and position change, on both Execute and
            // UnExecute.
            if (_container.Type == ContainerControl.Types.Line)
                SetLineSlope();
        }

        public void UnExecute() {
            _container.Width = Math.Max(0, _container.Width - _bottomRightOffset.X);
            _container.Height = Math.Max(0, _container.Height - _bottomRightOffset.Y);
            _container.Top = _container.Top - _topLeftOffset.Y;
            _container.Left = _container.Left - _topLeftOffset.X;

            if (_container.Type == ContainerControl.Types.Line)
                SetLineSlope();
        }

        /// <summary>
        /// When the flag is set, the slope swaps between Rising and Falling on every call, so
        /// Execute followed by UnExecute ends on the original slope. Any slope other than Rising
        /// becomes Rising. When the flag is not set, the current slope is assigned back to itself.
        /// </summary>
        private void SetLineSlope() {
            if (_isLineSlopeFlipped) {
                if (_container.LineSlope == LineSlopes.Rising) {
                    _container.LineSlope = LineSlopes.Falling;
                } else {
                    _container.LineSlope = LineSlopes.Rising;
                }
            } else {
                _container.LineSlope = _container.LineSlope;
            }
        }

        public int Count {
            get {
                return 1;
            }
        }
    }
}
