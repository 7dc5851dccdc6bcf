/*
 * Two ICommand implementations for WPF bindings that are always executable and forward Execute to
 * a stored delegate; one ignores the command parameter and the other passes it on.
 */
using System;
using System.Windows.Input;

public sealed class RelayCommand : ICommand
{
  private Action _executeHandler;
  public RelayCommand(Action action)
  {
    this._executeHandler = action;
  }
  /// <summary>
  /// Starts with an empty delegate, so the event is never null; nothing here raises it, since
  /// CanExecute is constant.
  /// </summary>
  public event EventHandler CanExecuteChanged = delegate { };
  public bool CanExecute(object parameter)
  {
    return true;
  }
  public void Execute(object parameter)
  {
    _executeHandler();
  }
}

/// <summary>
/// Command that is always enabled and passes the command parameter to its action.
/// </summary>
public sealed class RelayCommand2 : ICommand
{
  private Action<object> _executeHandler;
  public RelayCommand2(Action<object> action)
  {
    this._executeHandler = action;
  }
  public event EventHandler CanExecuteChanged = delegate { };
  public bool CanExecute(object parameter)
  {
    return true;
  }
  public void Execute(object parameter)
  {
    _executeHandler(parameter);
  }
}
