/*
 * Runs an action once after a delay: a timer object that carries the action is started, and its
 * tick handler stops the timer and then calls the action.
 */
namespace FileUploadCenter
{
    using System;
    using System.Windows;

    public static class UIHelper
    {
        public static void SetTimeout(int milliseconds, Action func)
        {
            #region Variables
            DispatcherTimerContainingAction _timeout;
            #endregion

            _timeout = new DispatcherTimerContainingAction();
            // Only the milliseconds field is set, so 1500 gives a 1.5 second delay.
            _timeout.Interval = new TimeSpan(0, 0, 0, 0, milliseconds);
            _timeout.Action = func;
            _timeout.Tick += delegate(object sender, System.EventArgs e)
            {
                #region Variables
                DispatcherTimerContainingAction _timeout2;
                #endregion

                _timeout2 = sender as DispatcherTimerContainingAction;
                // Stopping before the call keeps the action from repeating every interval.
                _timeout2.Stop();
                _timeout2.Action();
            };

            _timeout.Start();
        }
    }
}
