// Not a Silverlight type: the seam between this stand-in runtime and the stand-in plug-in and page
// (stubs/SilverlightHost). It holds the one UI thread that runs all the application does, one item at
// a time, and the page's side: where output goes, the file dialog's input, the page's address, the
// objects registered for script and the open child windows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Silverlight
{
    public static class Plugin
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public static Action<string> Print = Console.WriteLine;

        public static Func<string> ReadLine = Console.ReadLine;

        public static Uri Page;

        public static readonly Dictionary<string, object> Scriptable = new Dictionary<string, object>();

        public static readonly List<ChildWindow> Windows = new List<ChildWindow>();

        static Plugin()
        {
            new Thread(() =>
            {
                foreach (Action item in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        item();
                    }
                    catch (Exception e)
                    {
                        Print("error: " + e.Message);
                    }
                }
            }) { IsBackground = true, Name = "UI" }.Start();
        }

        /// <summary>Queues the action on the UI thread.</summary>
        public static void Post(Action action)
        {
            queue.Add(action);
        }

        /// <summary>Runs the action on the UI thread and waits for it; its exception is thrown here.</summary>
        public static void Invoke(Action action)
        {
            var done = new TaskCompletionSource();
            Post(() =>
            {
                try
                {
                    action();
                    done.SetResult();
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Raises the application's Startup with the page's InitParams, then the root's Loaded.</summary>
        public static void Start(Application application, IDictionary<string, string> initParams)
        {
            Windows.Clear();
            application.RaiseStartup(initParams);
            application.RootVisual.RaiseLoaded();
        }

        /// <summary>What the plug-in does when the user clicks the button.</summary>
        public static void Click(Button button)
        {
            button.RaiseClick();
        }
    }
}
