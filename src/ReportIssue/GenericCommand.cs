using System;
using System.Windows.Input;

namespace brataza.ReportIssue
{
  /// <summary>
  /// ICommand over a callback. Without a CanExecute callback the command can always run.
  /// </summary>
  internal class GenericCommand : ICommand
  {
    public Action<object> ExecuteCallback { get; set; }

    public Func<object, bool> CanExecuteCallback { get; set; }

    public GenericCommand()
    {
    }

    public GenericCommand(Action<object> executeCallback, Func<object, bool> canExecuteCallback)
    {
      ExecuteCallback = executeCallback;
      CanExecuteCallback = canExecuteCallback;
    }

    public event EventHandler CanExecuteChanged
    {
      // WPF asks CanExecute again on its own requery events. This class has no way to raise the
      // event itself.
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }

    public bool CanExecute(object parameter)
    {
      return CanExecuteCallback == null || CanExecuteCallback(parameter);
    }

    public void Execute(object parameter)
    {
      // Without an Execute callback, Execute does nothing.
      ExecuteCallback?.Invoke(parameter);
    }
  }
}
