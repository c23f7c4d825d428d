/*
 * Extends WPF's DispatcherTimer so each timer instance can carry its own Action delegate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FileUploadCenter
{
    public class DispatcherTimerContainingAction : DispatcherTimer
    {
        // Contains the action to perform
        private Action action;
        /// <summary>
        /// Plain pass-through to the field; it accepts null, and this class never invokes the
        /// delegate itself.
        /// </summary>
        public Action Action
        {
            get { return action; }
            set { action = value; }
        }
    }
}
