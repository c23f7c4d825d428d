// Stand-in for the Silverlight runtime's System.Windows core (Application, FrameworkElement, MessageBox),
// System.Windows.Data, System.Windows.Threading and System.Windows.Browser: only the members the
// project calls. The plug-in's and the page's side of each is in Plugin.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Silverlight;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public event EventHandler<StartupEventArgs> Startup;

        public FrameworkElement RootVisual { get; set; }

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        internal void RaiseStartup(IDictionary<string, string> initParams)
        {
            Startup?.Invoke(this, new StartupEventArgs { InitParams = initParams });
        }

        /// <summary>
        /// In place of the runtime's XAML reader: builds the tree of the .xaml that the XAML build step
        /// embedded in the component's assembly, with the component as its root.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string name = resourceLocator.OriginalString.Split(";component/")[1];
            using (var stream = component.GetType().Assembly.GetManifestResourceStream(name))
                XamlReader.Build(System.Xml.Linq.XElement.Load(stream), component, (FrameworkElement)component);
        }
    }

    public class StartupEventArgs : EventArgs
    {
        public IDictionary<string, string> InitParams { get; internal set; }
    }

    public enum Visibility { Visible, Collapsed }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class FrameworkElement
    {
        private object dataContext;
        internal FrameworkElement parent;
        // Property name to {Binding} path: such a property is read from the DataContext.
        internal readonly Dictionary<string, string> bindings = new Dictionary<string, string>();
        // The x:Name scope of a loaded component.
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public object DataContext
        {
            get { return dataContext ?? parent?.DataContext; }
            set { dataContext = value; }
        }

        public string Name { get; set; }

        public Visibility Visibility { get; set; }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            return names.TryGetValue(name, out object element) ? element : null;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }

        protected T Bound<T>(string property, T local)
        {
            if (!bindings.TryGetValue(property, out string path))
                return local;
            object value = Data.Binding.Read(DataContext, path);
            return value is T typed ? typed : value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Plugin.Print("message: " + messageBoxText);
        }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding(string path)
        {
            Path = path;
        }

        public string Path { get; set; }

        internal static object Read(object source, string path)
        {
            return source?.GetType().GetProperty(path)?.GetValue(source);
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>Ticks on the UI thread every Interval from Start until Stop.</summary>
    public class DispatcherTimer
    {
        private global::System.Threading.Timer timer;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            timer = new global::System.Threading.Timer(_ => Plugin.Post(() =>
            {
                if (timer != null)
                    Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, Interval);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}

namespace System.Windows.Browser
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class ScriptableMemberAttribute : Attribute { }

    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();

        public static HtmlDocument Document { get; } = new HtmlDocument();

        public static void RegisterScriptableObject(string scriptKey, object instance)
        {
            Plugin.Scriptable[scriptKey] = instance;
        }
    }

    public sealed class HtmlDocument
    {
        public Uri DocumentUri
        {
            get { return Plugin.Page; }
        }
    }

    /// <summary>The page has no script engine: each script call the control makes is printed.</summary>
    public sealed class HtmlWindow
    {
        public object Eval(string code)
        {
            // "javascript:" before a statement is only a label to the script engine.
            Plugin.Print("page: " + code.Replace("javascript:", "").TrimEnd(';'));
            return null;
        }

        public object Invoke(string name, params object[] args)
        {
            Plugin.Print("page: " + name + "(" + string.Join(",", args) + ")");
            return null;
        }
    }
}
