// Stand-in for Silverlight's System.Windows.Controls and its SDK's DataGrid and ChildWindow: only the
// members the project calls, with no drawing; the stand-in plug-in prints them instead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Data;
using Silverlight;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : Control
    {
        public FrameworkElement Content { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Panel : FrameworkElement
    {
        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();
    }

    public class Grid : Panel { }

    public class StackPanel : Panel { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class ProgressBar : Control
    {
        private double maximum = 100, value;

        public double Maximum
        {
            get { return Bound(nameof(Maximum), maximum); }
            set { maximum = value; }
        }

        public double Value
        {
            get { return Bound(nameof(Value), value); }
            set { this.value = value; }
        }
    }

    public class DataGrid : Control
    {
        private IEnumerable itemsSource;
        private readonly List<object> selectedItems = new List<object>();

        public IEnumerable ItemsSource
        {
            get { return Bound(nameof(ItemsSource), itemsSource); }
            set { itemsSource = value; }
        }

        /// <summary>The selected rows that are still in ItemsSource.</summary>
        public IList SelectedItems
        {
            get
            {
                selectedItems.RemoveAll(item => ItemsSource == null || !ItemsSource.Cast<object>().Contains(item));
                return selectedItems;
            }
        }

        public List<DataGridTextColumn> Columns { get; } = new List<DataGridTextColumn>();
    }

    public class DataGridTextColumn
    {
        public object Header { get; set; }

        public Binding Binding { get; set; }
    }

    /// <summary>Opens over the page with Show; setting DialogResult closes it and raises Closed.</summary>
    public class ChildWindow : ContentControl
    {
        private bool? dialogResult;

        public object Title { get; set; }

        public event EventHandler Closed;

        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                // The window closes and raises Closed only if it is open, and no Closing event is
                // raised first, unlike Silverlight's ChildWindow.
                if (Plugin.Windows.Remove(this))
                    Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Show()
        {
            Plugin.Windows.Add(this);
        }
    }

    /// <summary>The plug-in asks for one line of paths separated by ';'; an empty line is Cancel.</summary>
    public sealed class OpenFileDialog
    {
        public bool Multiselect { get; set; }

        public string Filter { get; set; }

        public IEnumerable<FileInfo> Files { get; private set; }

        public bool? ShowDialog()
        {
            Plugin.Print("file dialog (" + Filter + "): paths separated by ';'");
            string line = Plugin.ReadLine() ?? "";
            // Multiselect is ignored: several paths are accepted even when it is false, unlike the
            // real dialog.
            Files = line.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(path => new FileInfo(path)).Where(file => file.Exists).ToList();
            // Any nonblank line gives true even when none of its paths exists, leaving Files
            // empty, which the real dialog never does when it returns true.
            return line.Trim().Length > 0;
        }
    }
}
