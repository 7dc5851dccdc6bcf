/*
 * Border that lets the user zoom its child with the mouse wheel, pan it by dragging with the left
 * button, and reset both with a right click. Setting Child or calling SetTarget gives the element
 * a fresh scale-then-translate transform group and hooks the mouse handlers on this border. The
 * other methods find those two transforms inside that group, and the drag handlers share the start
 * point and starting offset.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace App.Ui
{
	public sealed class ZoomPanBorder : Border
    {
        private UIElement target;

        /// <summary>
        /// Translation of the target when the current drag began; moves are applied relative to it.
        /// </summary>
        private Point origin;

        /// <summary>
        /// Mouse position in border coordinates when the drag began, which do not move with the
        /// panned target.
        /// </summary>
        private Point start;

        public ZoomPanBorder()
        {
        }

        /// <summary>
        /// Assumes the RenderTransform is the group built in SetTarget; First throws if no such
        /// transform is in it.
        /// </summary>
        private TranslateTransform GetTranslateTransform(UIElement element)
        {
            return (TranslateTransform)((TransformGroup)element.RenderTransform).Children.First(delegate (Transform transform)
            {
                return transform is TranslateTransform;
            });
        }

        private ScaleTransform GetScaleTransform(UIElement element)
        {
            return (ScaleTransform)((TransformGroup)element.RenderTransform).Children.First(delegate (Transform transform)
            {
                return transform is ScaleTransform;
            });
        }

        public override UIElement Child
        {
            get
            {
                return base.Child;
            }
            set
            {
                // Only a new non-null child is wired up, so reassigning the same child keeps its
                // current zoom and pan.
                if (value != null && value != base.Child)
                {
                    SetTarget(value);
                }
                base.Child = value;
            }
        }

        public void SetTarget(UIElement element)
        {
            target = element;
            bool hasTarget = target != null;
            if (!hasTarget)
            {
                return;
            }
            // Scale comes before translate, so the offset is applied after scaling in unscaled
            // border pixels, and scaling runs about the top-left corner; the wheel and drag math
            // rely on both.
            TransformGroup transformGroup = new TransformGroup();
            ScaleTransform item = new ScaleTransform();
            transformGroup.Children.Add(item);
            TranslateTransform item2 = new TranslateTransform();
            transformGroup.Children.Add(item2);
            target.RenderTransform = transformGroup;
            target.RenderTransformOrigin = new Point(0.0, 0.0);
            // The handlers belong to this border, so any from an earlier target are removed first
            // and each event is handled once.
            MouseWheel -= HandleMouseWheel;
            MouseWheel += HandleMouseWheel;
            MouseLeftButtonDown -= HandleMouseLeftButtonDown;
            MouseLeftButtonDown += HandleMouseLeftButtonDown;
            MouseLeftButtonUp -= HandleMouseLeftButtonUp;
            MouseLeftButtonUp += HandleMouseLeftButtonUp;
            MouseMove -= HandleMouseMove;
            MouseMove += HandleMouseMove;
            PreviewMouseRightButtonDown -= HandlePreviewMouseRightButtonDown;
            PreviewMouseRightButtonDown += HandlePreviewMouseRightButtonDown;
        }

        /// <summary>
        /// Puts the target back to scale 1 with no offset; does nothing before a target is set.
        /// </summary>
        public void ResetZoom()
        {
            bool hasTarget = target != null;
            if (!hasTarget)
            {
                return;
            }
            ScaleTransform scaleTransform = GetScaleTransform(target);
            scaleTransform.ScaleX = 1.0;
            scaleTransform.ScaleY = 1.0;
            TranslateTransform translateTransform = GetTranslateTransform(target);
            translateTransform.X = 0.0;
            translateTransform.Y = 0.0;
        }

        private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (target == null)
            {
                return;
            }
            ScaleTransform scaleTransform = GetScaleTransform(target);
            TranslateTransform translateTransform = GetTranslateTransform(target);
            double zoom = ((e.Delta > 0) ? 0.2 : (-0.2));
            // Zooming out is ignored once either scale is below 0.4; a step of 0.2 is only taken
            // from 0.4 or more, so the scale stays at about 0.2 or above.
            if (e.Delta <= 0 && (scaleTransform.ScaleX < 0.4 || scaleTransform.ScaleY < 0.4))
            {
                return;
            }
            Point position = e.GetPosition(target);
            // Keeps the point under the cursor fixed: with scale 1, no offset and the cursor at
            // (100, 50), zooming in gives scale 1.2 and offset (-20, -10), and 100 × 1.2 − 20 is
            // still 100.
            double absoluteX = position.X * scaleTransform.ScaleX + translateTransform.X;
            double absoluteY = position.Y * scaleTransform.ScaleY + translateTransform.Y;
            scaleTransform.ScaleX += zoom;
            scaleTransform.ScaleY += zoom;
            translateTransform.X = absoluteX - position.X * scaleTransform.ScaleX;
            translateTransform.Y = absoluteY - position.Y * scaleTransform.ScaleY;
        }

        private void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (target != null)
            {
                TranslateTransform translateTransform = GetTranslateTransform(target);
                start = e.GetPosition(this);
                origin = new Point(translateTransform.X, translateTransform.Y);
                base.Cursor = Cursors.Hand;
                // With the mouse captured, the target keeps getting move events when the cursor
                // leaves it, and they bubble up to this border's move handler.
                target.CaptureMouse();
            }
        }

        private void HandleMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (target != null)
            {
                target.ReleaseMouseCapture();
                base.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// A preview handler runs before the child sees the click, so a right click resets zoom and
        /// pan.
        /// </summary>
        private void HandlePreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ResetZoom();
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (target != null && target.IsMouseCaptured)
            {
                TranslateTransform translateTransform = GetTranslateTransform(target);
                // The offset follows the mouse: from offset (0, 0) and a start at (10, 10), moving
                // to (30, 15) gives offset (20, 5).
                Vector vector = start - e.GetPosition(this);
                translateTransform.X = origin.X - vector.X;
                translateTransform.Y = origin.Y - vector.Y;
            }
        }
    }
}
