/*
 * Turns a Border sitting directly inside a ScrollViewer into a drag-to-scroll surface. Pressing
 * the left button records the pointer and scroll offsets and captures the mouse on the child,
 * moving scrolls the viewer by the pointer's travel, and releasing ends the drag. A release with
 * little travel and under a second of press time is replayed as a Click on the Button under the
 * pointer, so taps still reach buttons inside the scrolled content. The handlers are wired through
 * AttachTarget when a child is set.
 */
namespace App.Ui
{
    public sealed partial class DragScrollBorder : System.Windows.Controls.Border
    {
        /// <summary>
        /// The child whose mouse capture marks a drag in progress; HandleMouseMove scrolls only
        /// while it holds capture.
        /// </summary>
        private System.Windows.UIElement target;
        /// <summary>
        /// Scroll offsets and pointer position, relative to the parent ScrollViewer, taken at the
        /// press; every move is measured against these, not against the previous move.
        /// </summary>
        private System.Windows.Point scrollStartOffset;
        private System.Windows.Point scrollStartPoint;
        private System.Windows.Point dragDelta;
        private System.Windows.Controls.Button clickButton;
        private System.DateTime mouseDownTime;

        public DragScrollBorder() { }
        public override System.Windows.UIElement Child
        {
            get { return base.Child; }
            set
            {
                // Only a new non-null child is attached; setting null or the same child leaves the
                // current target and handlers as they are.
                if (value != null && value != this.Child)
                    AttachTarget(value);
                base.Child = value;
            }
        }

        public void AttachTarget(System.Windows.UIElement element)
        {
            target = element;

            if (target != null)
            {
                this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(HandleMouseDown);
                this.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(HandleMouseUp);
                this.MouseMove += new System.Windows.Input.MouseEventHandler(HandleMouseMove);
            }
        }
        private void HandleMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Parent must be a ScrollViewer; the cast throws for any other parent type.
            System.Windows.Controls.ScrollViewer scrollViewer = (System.Windows.Controls.ScrollViewer)this.Parent;
            if (target != null)
            {
                // start drag-scroll action  
                mouseDownTime = System.DateTime.Now;
                scrollStartPoint = e.GetPosition(scrollViewer);
                dragDelta = new System.Windows.Point();
                scrollStartOffset = new System.Windows.Point(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset);
                this.Cursor = System.Windows.Input.Cursors.Hand;
                target.CaptureMouse();
            }
        }
        private void HandleMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (target != null)
            {
                target.ReleaseMouseCapture();
                this.Cursor = System.Windows.Input.Cursors.Arrow;

                System.TimeSpan elapsed = System.DateTime.Now - mouseDownTime;
                // A release counts as a click on the button only when the drag offset is under 5
                // in both axes and less than a second has passed since the press. dragDelta is the
                // pointer's distance from the press, kept by HandleMouseMove.
                if (dragDelta.X < 5 && dragDelta.Y < 5 && elapsed.TotalSeconds < 1 && GetClickTarget() != null)
                {
                    GetClickTarget().RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }
            }
        }
        /// <summary>
        /// The button under the pointer inside this border, or null.
        /// </summary>
        private System.Windows.UIElement GetClickTarget()
        {
            System.Windows.DependencyObject element = System.Windows.Input.Mouse.DirectlyOver as System.Windows.Media.Visual;
            // The walk stops at this border, which is not a Button, so a hit outside any button
            // yields null.
            while (element != null && element != this && !(element is System.Windows.Controls.Button))
            {
                element = System.Windows.Media.VisualTreeHelper.GetParent(element);
            }
            clickButton = element as System.Windows.Controls.Button;
            return clickButton;
        }
        private void HandleMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.ScrollViewer scrollViewer = (System.Windows.Controls.ScrollViewer)this.Parent;
            if (target != null && target.IsMouseCaptured && scrollViewer != null)
            {
                // Content moves with the pointer: with start offset Y 100 and a press at Y 300,
                // moving to Y 250 gives 100 + (300 - 250) = 150, so dragging up scrolls down.
                double horizontalOffset = scrollStartOffset.X + (scrollStartPoint.X - e.GetPosition(scrollViewer).X);
                double verticalOffset = scrollStartOffset.Y + (scrollStartPoint.Y - e.GetPosition(scrollViewer).Y);
                dragDelta = new System.Windows.Point(System.Math.Abs(scrollStartPoint.X - e.GetPosition(scrollViewer).X), System.Math.Abs(scrollStartPoint.Y - e.GetPosition(scrollViewer).Y));
                scrollViewer.ScrollToVerticalOffset(verticalOffset);
                scrollViewer.ScrollToHorizontalOffset(horizontalOffset);
            }
        }
    }
}
