/*
 * View contract for showing messages or errors, optionally into a ListBox.
 */
using System.Windows.Controls;

public interface IMessageView
{
    void ShowMessage(string message);

    void ShowError(string message);

    void ShowMessage(ListBox listBox, string message);
}
