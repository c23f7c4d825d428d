// Stand-in for the Silverlight plug-in and the page that hosts the control. It creates
// FileUploadCenter.App, raises Startup with the InitParams, shows the RootVisual and raises Loaded,
// then takes one command a line (click NAME, select N..., unload, show, quit) and prints the page
// after each. The control's script calls, message boxes and file dialogs go through Plugin.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Silverlight;

namespace SilverlightHost
{
    public static class Host
    {
        public static int Main(string[] args)
        {
            try
            {
                Start(args[Array.IndexOf(args, "--page") + 1], args[Array.IndexOf(args, "--initParams") + 1]);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
                return 1;
            }
            for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
            {
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
            return 0;
        }

        public static void Start(string page, string initParams)
        {
            Plugin.Page = new Uri(page);
            var values = initParams.Split(',').Select(pair => pair.Split('=', 2)).ToDictionary(pair => pair[0].Trim(), pair => pair[1]);
            Plugin.Invoke(() =>
            {
                Plugin.Start(new FileUploadCenter.App(), values);
                Show();
            });
        }

        public static void Run(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Plugin.Invoke(() =>
            {
                switch (words.FirstOrDefault())
                {
                    case "click":
                        // A child window is modal: while one is open, only its buttons take a click.
                        var button = (Plugin.Windows.LastOrDefault() ?? Application.Current.RootVisual).FindName(words[1]) as Button;
                        if (button == null || !button.IsEnabled || button.Visibility != Visibility.Visible)
                            Plugin.Print("no enabled, visible button " + words[1]);
                        else
                            Plugin.Click(button);
                        break;
                    case "select":
                        var grid = Elements(Application.Current.RootVisual).OfType<DataGrid>().First();
                        var rows = grid.ItemsSource.Cast<object>().ToList();
                        grid.SelectedItems.Clear();
                        foreach (string number in words.Skip(1))
                            grid.SelectedItems.Add(rows[int.Parse(number) - 1]);
                        break;
                    case "unload":
                        foreach (object page in Plugin.Scriptable.Values)
                            Plugin.Print("unload: \"" + page.GetType().GetMethod("OnBeforeUnload").Invoke(page, null) + "\"");
                        break;
                    case "show":
                    case null:
                        break;
                    default:
                        Plugin.Print("commands: click NAME, select N..., unload, show, quit");
                        break;
                }
                Show();
            });
        }

        private static void Show()
        {
            Print(Application.Current.RootVisual);
            foreach (ChildWindow window in Plugin.Windows)
            {
                Plugin.Print("window: " + window.Title);
                Print(window);
            }
        }

        private static void Print(FrameworkElement root)
        {
            var buttons = new List<string>();
            foreach (FrameworkElement element in Elements(root))
            {
                if (element is TextBlock text)
                    Plugin.Print("  " + text.Text);
                else if (element is ProgressBar progress)
                    Plugin.Print("progress: " + progress.Value + " / " + progress.Maximum);
                else if (element is Button button)
                    buttons.Add(button.Name + " " + button.Content + (button.IsEnabled ? "" : " (disabled)") + (button.Visibility == Visibility.Visible ? "" : " (hidden)"));
                else if (element is DataGrid grid)
                {
                    Plugin.Print("grid:     " + string.Join(" | ", grid.Columns.Select(column => column.Header)));
                    int number = 0;
                    foreach (object row in grid.ItemsSource ?? new object[0])
                        Plugin.Print((grid.SelectedItems.Contains(row) ? "  * " : "    ") + ++number + ". " + string.Join(" | ",
                            grid.Columns.Select(column => row.GetType().GetProperty(column.Binding.Path).GetValue(row))));
                }
            }
            Plugin.Print("buttons: " + string.Join(" | ", buttons));
        }

        private static IEnumerable<FrameworkElement> Elements(FrameworkElement element)
        {
            IEnumerable children = element is Panel panel ? panel.Children
                : new[] { (element as UserControl)?.Content ?? (element as ContentControl)?.Content as FrameworkElement };
            return new[] { element }.Concat(children.OfType<FrameworkElement>().SelectMany(Elements));
        }
    }
}
