/*
 * Adds mouse control to the sliding image: a left-button drag shifts ImageOffset by the pointer's
 * travel along the sliding axis, and each wheel notch steps it by MouseWheelDelta. Pressing
 * records the start point and offset and captures the mouse; moves made while captured compute the
 * offset from those start values; any button release ends capture.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace LanreVik
{
    public class SlidingImageControl : SlidingImageBase
    {
        static SlidingImageControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlidingImageControl), new FrameworkPropertyMetadata(typeof(SlidingImageControl)));
        }

        /// <summary>
        /// Clips by default so tiles outside the bounds are hidden; SlidingPanoramaControl replaces
        /// the wheel step of 120 once it has an image.
        /// </summary>
        public SlidingImageControl()
        {
            Cursor = System.Windows.Input.Cursors.Hand;
            ClipToBounds = true;
            MouseWheelDelta = 120;

            PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            PreviewMouseUp += OnPreviewMouseUp;
            PreviewMouseMove += OnPreviewMouseMove;
            PreviewMouseWheel += OnPreviewMouseWheel;
        }

        /// <summary>
        /// Pointer position and offset at press time; each move is measured against these, not
        /// against the previous move.
        /// </summary>
        private Point OldMousePosition;
        private double OldImageOffset;

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OldMousePosition = Mouse.GetPosition(this);
            OldImageOffset = ImageOffset;
            Mouse.Capture(this);

            if (this.SlidingDirection == SlidingDirection.Horizontal)
            {
                Cursor = System.Windows.Input.Cursors.ScrollWE;
            }
            else
            {
                Cursor = System.Windows.Input.Cursors.ScrollNS;
            }
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.Captured == this)
            {
                // The offset stays put until the pointer is the system drag distance away from the
                // press point on either axis; after that, every move applies.
                var MousePosition = Mouse.GetPosition(this);
                // ignore the event if the mouse has not changed or the threshold is to small
                // this is a known bug of PreviewMouseMove which fires at every MouseWheel event
                if (MousePosition != OldMousePosition && IsMovementBigEnough(OldMousePosition, MousePosition))
                {
                    // E.g. start offset 100, pressed at X 50, now at X 80: the offset becomes 130,
                    // and the setter truncates any fraction.
                    if (SlidingDirection == SlidingDirection.Horizontal)
                    {
                        ImageOffset = OldImageOffset - OldMousePosition.X + MousePosition.X;
                    }
                    else
                    {
                        ImageOffset = OldImageOffset - OldMousePosition.Y + MousePosition.Y;
                    }
                }
            }
        }

        /// <summary>
        /// True when either axis has moved at least the system's minimum drag distance.
        /// </summary>
        public Boolean IsMovementBigEnough(Point oldMousePosition, Point curMousePosition)
        {
            return (Math.Abs(curMousePosition.X - oldMousePosition.X) >= SystemParameters.MinimumHorizontalDragDistance) ||
                   (Math.Abs(curMousePosition.Y - oldMousePosition.Y) >= SystemParameters.MinimumVerticalDragDistance);
        }

        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any button release ends the drag, not only the left one.
            Mouse.Capture(null);
            Cursor = System.Windows.Input.Cursors.Hand;
        }

        #region MouseWheelDelta Property Wrapper

        public Double MouseWheelDelta { get; set; }

        #endregion

        /// <summary>
        /// Only the sign of Delta counts, so one wheel event moves exactly one step whatever its
        /// size.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                ImageOffset += MouseWheelDelta;
            }
            if (e.Delta < 0)
            {
                ImageOffset -= MouseWheelDelta;
            }
        }
    }
}
