// Stand-in for Xamarin.CommunityToolkit (ObjectModel: IAsyncCommand, AsyncCommand): a command that runs a Task.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>A command whose work is a Task.</summary>
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();

        void RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Runs <c>execute</c>; while it runs, a second run is refused unless multiple executions are
    /// allowed. An exception goes to <c>onException</c>, else it is thrown.
    /// </summary>
    public class AsyncCommand : IAsyncCommand
    {
        readonly Func<Task> execute;
        readonly Func<object, bool> canExecute;
        readonly Action<Exception> onException;
        readonly bool allowsMultipleExecutions;
        int executions;

        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null, bool continueOnCapturedContext = false, bool allowsMultipleExecutions = true)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
            this.onException = onException;
            this.allowsMultipleExecutions = allowsMultipleExecutions;
        }

        public event EventHandler CanExecuteChanged;

        public bool IsExecuting => executions > 0;

        public bool CanExecute(object parameter)
        {
            return (allowsMultipleExecutions || !IsExecuting) && (canExecute?.Invoke(parameter) ?? true);
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync();
        }

        public async Task ExecuteAsync()
        {
            executions++;
            if (executions == 1)
                RaiseCanExecuteChanged();
            try
            {
                await execute();
            }
            catch (Exception ex) when (onException != null)
            {
                onException(ex);
            }
            finally
            {
                executions--;
                if (executions == 0)
                    RaiseCanExecuteChanged();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
