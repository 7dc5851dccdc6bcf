/*
 * Handles left presses on the title bar: a double-click toggles maximise on the main window, and a
 * single press starts dragging it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Ui;

public sealed class WindowChromePage : Page
{
	public void OnTitleBarMouseDown(object sender, MouseButtonEventArgs e)
	{
		if (e.ChangedButton == MouseButton.Left)
		{
			// Application.Current.MainWindow must be a MainWindow2, or the cast throws
			// InvalidCastException.
			if (e.ClickCount == 2)
			{
				((MainWindow2)Application.Current.MainWindow).ToggleMaximize();
				// Returning here keeps DragMove from running after the maximise toggle.
				return;
			}
			Application.Current.MainWindow.DragMove();
		}
	}
}
