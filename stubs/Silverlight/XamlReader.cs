// Stand-in for the Silverlight runtime's XAML reader, behind Application.LoadComponent. Every element
// xmlns (presentation, sdk, clr-namespace) maps to System.Windows.Controls by element name. Attributes
// that name a property are set by its type, "{Binding Path}" is kept and read from the DataContext,
// event attributes hook the component's method of that name, and the rest (layout) is ignored.
using System.Collections;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlReader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static object Build(XElement xml, object target, FrameworkElement root)
        {
            target = target ?? Activator.CreateInstance(typeof(Control).Assembly.GetType("System.Windows.Controls." + xml.Name.LocalName, true));
            Type type = target.GetType();
            foreach (XAttribute attribute in xml.Attributes())
            {
                string name = attribute.Name.LocalName, value = attribute.Value;
                if (attribute.IsNamespaceDeclaration)
                    continue;
                if (attribute.Name.Namespace == X)
                {
                    if (name == "Name")
                        root.names[((FrameworkElement)target).Name = value] = target;
                    continue;
                }
                var handler = type.GetEvent(name);
                if (handler != null)
                {
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, value));
                    continue;
                }
                var property = type.GetProperty(name);
                if (property == null)
                    continue;
                if (value.StartsWith("{Binding"))
                {
                    string path = value.Substring(8, value.Length - 9).Trim();
                    if (property.PropertyType == typeof(Binding))
                        property.SetValue(target, new Binding(path));
                    else
                        ((FrameworkElement)target).bindings[name] = path;
                }
                else if (property.PropertyType.IsEnum)
                    property.SetValue(target, Enum.Parse(property.PropertyType, value));
                else
                    property.SetValue(target, property.PropertyType == typeof(object) ? value : Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
            }
            foreach (XElement element in xml.Elements())
            {
                string[] parts = element.Name.LocalName.Split('.');
                if (parts.Length == 2)
                {
                    // A property element: its items go into that collection, if the element has it.
                    if (type.GetProperty(parts[1])?.GetValue(target) is IList items)
                        foreach (XElement item in element.Elements())
                            items.Add(Build(item, null, root));
                    continue;
                }
                var child = (FrameworkElement)Build(element, null, root);
                child.parent = (FrameworkElement)target;
                if (target is Panel panel)
                    panel.Children.Add(child);
                else
                    type.GetProperty("Content").SetValue(target, child);
            }
            return target;
        }
    }
}
