/*
 * An ICommand that runs a supplied action, with or without the command parameter, and ignores
 * further Execute calls that arrive within tapBlockDelay milliseconds of the last accepted one.
 * Execute and CanExecute each prefer the parameter-taking delegate when one was supplied.
 */
using System;
using System.Windows.Input;

namespace Shared.Commands
{
    /// <summary>
    /// The Tap commands are meant to execute on a Tap only once by
    /// negating execution if the method is called again too
    /// quickly (per Tap events are what usually causes this).
    /// </summary>
    public class TapCommand : ICommand
    {
        private Action executeNull;
        private Action<Object> executeWithParameter;
        private Func<bool> canExecuteNull;
        private Func<Object, bool> canExecuteWithParameter;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first Execute always runs.
        /// </summary>
        private DateTime lastTapExecution;

        public event EventHandler CanExecuteChanged;

        private double tapBlockDelay = 1000; //We wait at least a second before another call will be processed.

        public TapCommand(Action<object> execute, double tapBlockDelay = 1000)
        {
            executeWithParameter = execute;
            this.tapBlockDelay = tapBlockDelay;
        }

        public TapCommand(Action execute, double tapBlockDelay = 1000)
        {
            executeNull = execute;
            this.tapBlockDelay = tapBlockDelay;
        }

        public TapCommand(Action<object> execute, Func<object, bool> canExecute, double tapBlockDelay = 1000)
        {
            executeWithParameter = execute;
            canExecuteWithParameter = canExecute;
            this.tapBlockDelay = tapBlockDelay;
        }

        public TapCommand(Action execute, Func<bool> canExecute, double tapBlockDelay = 1000)
        {
            executeNull = execute;
            canExecuteNull = canExecute;
            this.tapBlockDelay = tapBlockDelay;
        }

        public bool CanExecute(object parameter)
        {
            // The constructors set at most one predicate; with none, the command is always
            // executable. Execute itself does not call CanExecute.
            if (canExecuteWithParameter != null) return canExecuteWithParameter(parameter);
            if (canExecuteNull != null) return canExecuteNull();
            return true;
        }

        public bool HappenedRecently
        {
            get
            {
                // Example with the default 1000: a call 400 ms after the last accepted one is
                // blocked, and one at exactly 1000 ms runs.
                if (DateTime.Now.Subtract(lastTapExecution).TotalMilliseconds < tapBlockDelay) return true;
                return false;
            }
        }

        public void Execute(object parameter)
        {
            if (HappenedRecently) return;
            // Stamped before the action runs and only for accepted calls, so blocked taps do not
            // extend the window, and an action that throws still blocks retries for the delay.
            lastTapExecution = DateTime.Now;
            if (executeWithParameter != null)
            {
                executeWithParameter(parameter);
                return;
            }

            if (executeNull != null)
            {
                executeNull();
                return;
            }
        }
    }
}
