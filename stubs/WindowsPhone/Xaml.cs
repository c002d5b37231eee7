// Stand-in for Silverlight's run-time XAML loader (Application.LoadComponent): builds the object tree from a XAML resource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute
    {
        public string Name { get; private set; }

        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message)
        {
        }
    }

    public class XamlLoader
    {
        private const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] DefaultNamespaces = { "System.Windows.Controls", "System.Windows", "System.Windows.Controls.Primitives", "System.Windows.Media", "System.Windows.Media.Imaging", "System.Windows.Media.Animation", "System.Windows.Documents", "System.Windows.Data" };
        private static readonly ConditionalWeakTable<object, Dictionary<string, object>> Scopes = new ConditionalWeakTable<object, Dictionary<string, object>>();
        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();
        private static ResourceDictionary theme;
        private readonly object root;
        private readonly Dictionary<string, object> scope;
        private readonly List<object> parents;

        private XamlLoader(object root, Dictionary<string, object> scope, List<object> parents)
        {
            this.root = root;
            this.scope = scope;
            this.parents = parents;
        }

        /// <summary>Finds a named object of the XAML loaded into root (used by the generated InitializeComponent).</summary>
        public static object FindName(object root, string name)
        {
            Dictionary<string, object> s;
            object found;
            return Scopes.TryGetValue(root, out s) && s.TryGetValue(name, out found) ? found : null;
        }

        internal static void LoadComponent(object component, Uri xamlUri)
        {
            string uri = xamlUri.OriginalString.TrimStart('/');
            int sep = uri.IndexOf(";component/", StringComparison.Ordinal);
            Assembly asm = Assembly.Load(uri.Substring(0, sep));
            string path = uri.Substring(sep + ";component/".Length);
            using (var s = asm.GetManifestResourceStream(path))
            {
                if (s == null) throw new XamlParseException("No XAML resource " + xamlUri);
                var loader = new XamlLoader(component, new Dictionary<string, object>(), new List<object>());
                Scopes.AddOrUpdate(component, loader.scope);
                var fe = component as FrameworkElement;
                if (fe != null) fe.NameScope = loader.scope;
                loader.Build(XDocument.Load(s).Root, component);
            }
        }

        internal object LoadTemplate(XElement template)
        {
            XElement content = template.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains("."));
            if (content == null) return null;
            var loader = new XamlLoader(root, new Dictionary<string, object>(), new List<object>(parents));
            object result = loader.Build(content, null);
            var fe = result as FrameworkElement;
            if (fe != null) fe.NameScope = loader.scope;
            return result;
        }

        private static bool IsIgnored(XNamespace ns)
        {
            string n = ns.NamespaceName;
            return n.Length > 0 && n != X && !n.StartsWith("clr-namespace:") && !n.StartsWith("http://schemas.microsoft.com/winfx/2006/xaml/presentation") && n != "http://schemas.microsoft.com/client/2007";
        }

        internal static Type ResolveType(XName name)
        {
            string key = name.ToString();
            Type t;
            lock (TypeCache)
                if (TypeCache.TryGetValue(key, out t)) return t;
            string ns = name.NamespaceName;
            if (ns.StartsWith("clr-namespace:"))
            {
                string[] parts = ns.Substring(14).Split(';');
                string full = parts[0] + "." + name.LocalName;
                if (parts.Length > 1 && parts[1].StartsWith("assembly="))
                    try { Assembly.Load(parts[1].Substring(9)); } catch (Exception) { }
                t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)).FirstOrDefault(x => x != null);
            }
            else
            {
                t = DefaultNamespaces.Select(n => typeof(UIElement).Assembly.GetType(n + "." + name.LocalName)).FirstOrDefault(x => x != null);
            }
            if (t == null) throw new XamlParseException("Unknown XAML type " + name);
            lock (TypeCache) TypeCache[key] = t;
            return t;
        }

        private object Build(XElement el, object instance)
        {
            Type type = instance != null ? instance.GetType() : ResolveType(el.Name);
            if (type == typeof(DataTemplate))
                return new DataTemplate { Xaml = el, Loader = new XamlLoader(root, scope, new List<object>(parents)) };
            if (instance == null)
            {
                if (type.GetConstructor(Type.EmptyTypes) == null) return Convert(el.Value, type);
                instance = Activator.CreateInstance(type);
            }
            parents.Add(instance);
            foreach (XAttribute a in el.Attributes().OrderBy(a => a.Name.LocalName == "Style" ? 0 : 1))
            {
                if (a.IsNamespaceDeclaration || IsIgnored(a.Name.Namespace)) continue;
                string local = a.Name.LocalName;
                if (a.Name.Namespace == X || local == "Name")
                {
                    if (local == "Name") Register(a.Value, instance);
                    continue;
                }
                if (local.Contains("."))
                {
                    string[] p = local.Split('.');
                    SetAttached(ResolveType(XName.Get(p[0], a.Name.Namespace == XNamespace.None ? el.GetDefaultNamespace().NamespaceName : a.Name.NamespaceName)), p[1], instance, a.Value);
                    continue;
                }
                EventInfo ev = type.GetEvent(local);
                if (ev != null)
                {
                    MethodInfo m = root.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ev.AddEventHandler(instance, Delegate.CreateDelegate(ev.EventHandlerType, root, m));
                    continue;
                }
                SetValue(instance, local, a.Value);
            }
            foreach (XNode node in el.Nodes())
            {
                var text = node as XText;
                if (text != null && text.Value.Trim().Length > 0) AddContent(instance, text.Value.Trim(), null);
                var child = node as XElement;
                if (child == null || IsIgnored(child.Name.Namespace)) continue;
                if (child.Name.LocalName.Contains("."))
                    SetPropertyElement(instance, child);
                else
                    AddContent(instance, Build(child, null), KeyOf(child));
            }
            parents.RemoveAt(parents.Count - 1);
            return instance;
        }

        private static string KeyOf(XElement el)
        {
            return (string)el.Attribute(XName.Get("Key", X)) ?? (string)el.Attribute(XName.Get("Name", X)) ?? (string)el.Attribute("Name");
        }

        private void Register(string name, object instance)
        {
            scope[name] = instance;
            var fe = instance as FrameworkElement;
            if (fe != null) fe.Name = name;
        }

        private void SetValue(object instance, string name, string value)
        {
            object v = value;
            if (value.StartsWith("{") && !value.StartsWith("{}"))
            {
                v = Extension(value);
                var binding = v as Binding;
                if (binding != null)
                {
                    var fe = instance as FrameworkElement;
                    // A Binding on anything other than a FrameworkElement is dropped here, while
                    // Silverlight also binds properties of other dependency objects such as a Run.
                    if (fe != null) fe.Bindings.Add(new BindingExpression(fe, name, binding));
                    return;
                }
            }
            SetProperty(instance, name, v);
        }

        private void SetAttached(Type owner, string name, object instance, string value)
        {
            MethodInfo set = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
            if (set == null) return;
            object v = value.StartsWith("{") ? Extension(value) : Convert(value, set.GetParameters()[1].ParameterType);
            set.Invoke(null, new[] { instance, v });
        }

        private void SetPropertyElement(object instance, XElement child)
        {
            string[] p = child.Name.LocalName.Split('.');
            List<XElement> items = child.Elements().Where(e => !IsIgnored(e.Name.Namespace)).ToList();
            PropertyInfo prop = FindProperty(instance.GetType(), p[1]);
            if (prop == null)
            {
                MethodInfo set = ResolveType(XName.Get(p[0], child.Name.NamespaceName)).GetMethod("Set" + p[1], BindingFlags.Public | BindingFlags.Static);
                if (set != null && items.Count > 0) set.Invoke(null, new[] { instance, Build(items[0], null) });
                return;
            }
            object current = prop.GetValue(instance);
            if (items.Count == 0)
            {
                if (child.Value.Trim().Length > 0) SetProperty(instance, p[1], child.Value);
                return;
            }
            if ((current is IList || current is ResourceDictionary) && !(items.Count == 1 && prop.CanWrite && IsSelfValue(items[0], prop.PropertyType)))
            {
                foreach (XElement item in items) AddToCollection(current, Build(item, null), KeyOf(item));
                return;
            }
            SetProperty(instance, p[1], Build(items[0], null));
        }

        private static bool IsSelfValue(XElement item, Type propertyType)
        {
            return !item.Name.LocalName.Contains(".") && propertyType.IsAssignableFrom(ResolveType(item.Name));
        }

        private static void AddToCollection(object collection, object value, string key)
        {
            var dict = collection as ResourceDictionary;
            if (dict != null)
            {
                var style = value as Style;
                dict[key ?? (object)(style != null ? style.TargetType : value)] = value;
                return;
            }
            ((IList)collection).Add(value);
        }

        private static void AddContent(object instance, object value, string key)
        {
            var attr = (ContentPropertyAttribute)instance.GetType().GetCustomAttributes(typeof(ContentPropertyAttribute), true).FirstOrDefault();
            string name = attr != null ? attr.Name
                : instance is Panel ? "Children" : instance is ItemsControl ? "Items" : instance is ContentControl || instance is UserControl ? "Content"
                : instance is Border || instance is Controls.Primitives.Popup ? "Child" : instance is TextBlock ? "Text" : instance is Style ? "Setters" : null;
            if (name == null)
            {
                if (instance is ResourceDictionary || instance is IList) AddToCollection(instance, value, key);
                return;
            }
            PropertyInfo prop = FindProperty(instance.GetType(), name);
            object current = prop.GetValue(instance);
            if (instance is TextBlock)
            {
                var run = value as Documents.Run;
                // Runs and LineBreaks are flattened into the Text string here, losing their own
                // formatting, whereas Silverlight keeps them as separate inlines of the TextBlock.
                SetProperty(instance, name, (string)current + (run != null ? run.Text : value is Documents.LineBreak ? "\n" : value));
            }
            else if (current is IList || current is ResourceDictionary)
                AddToCollection(current, value, key);
            else
                SetProperty(instance, name, value);
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name);
        }

        /// <summary>Sets a property by name, converting a XAML string to the property's type.</summary>
        public static void SetProperty(object target, string name, object value)
        {
            if (target == null || name == null) return;
            PropertyInfo prop = FindProperty(target.GetType(), name);
            // An unknown or read-only property is skipped without error here, where Silverlight's
            // parser rejects the XAML with a parse exception.
            if (prop == null || !prop.CanWrite) return;
            Type t = prop.PropertyType;
            if (value is string && t != typeof(string) && t != typeof(object)) value = Convert((string)value, t);
            else if (value != null && t == typeof(string)) value = value.ToString();
            else if ((value is Uri || value is string) && typeof(ImageSource).IsAssignableFrom(t)) value = Convert(value.ToString(), t);
            else if (value != null && !t.IsInstanceOfType(value) && !(Nullable.GetUnderlyingType(t) ?? t).IsInstanceOfType(value))
            {
                try { value = System.Convert.ChangeType(value, Nullable.GetUnderlyingType(t) ?? t, CultureInfo.InvariantCulture); }
                catch (Exception) { return; }
            }
            if (value == null && t.IsValueType && Nullable.GetUnderlyingType(t) == null) return;
            prop.SetValue(target, value);
        }

        internal static object Convert(string s, Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t.IsEnum) return Enum.Parse(t, s.Trim(), true);
            if (t == typeof(double)) return s.Trim().Equals("Auto", StringComparison.OrdinalIgnoreCase) ? double.NaN : double.Parse(s, inv);
            if (t == typeof(int)) return int.Parse(s, inv);
            if (t == typeof(long)) return long.Parse(s, inv);
            if (t == typeof(float)) return float.Parse(s, inv);
            if (t == typeof(bool)) return bool.Parse(s.Trim());
            double[] n = t == typeof(Thickness) || t == typeof(Point) ? s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, inv)).ToArray() : null;
            if (t == typeof(Thickness)) return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            if (t == typeof(Point)) return new Point(n[0], n[1]);
            if (t == typeof(GridLength)) return GridLength.Parse(s);
            if (t == typeof(Color)) return Color.Parse(s);
            if (t == typeof(Brush) || t == typeof(SolidColorBrush)) return new SolidColorBrush(Color.Parse(s));
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (typeof(ImageSource).IsAssignableFrom(t)) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
            if (t == typeof(FontFamily)) return new FontFamily(s);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
            if (t == typeof(Duration)) return new Duration(TimeSpan.Parse(s, inv));
            if (t == typeof(PropertyPath)) return new PropertyPath(s);
            // The prefix of a name such as local:Foo is dropped and only the built-in control
            // namespaces are searched here, whereas Silverlight resolves the prefix to the
            // namespace it is mapped to.
            if (t == typeof(Type)) return ResolveType(XName.Get(s.Contains(":") ? s.Split(':')[1] : s, "http://schemas.microsoft.com/winfx/2006/xaml/presentation"));
            foreach (Type holder in new[] { t, t.Assembly.GetType(t.FullName + "s") })
            {
                PropertyInfo p = holder == null ? null : holder.GetProperty(s.Trim(), BindingFlags.Public | BindingFlags.Static);
                if (p != null && t.IsAssignableFrom(p.PropertyType)) return p.GetValue(null);
            }
            ConstructorInfo c = t.GetConstructor(new[] { typeof(string) });
            if (c != null) return c.Invoke(new object[] { s });
            throw new XamlParseException("Cannot convert '" + s + "' to " + t.Name);
        }

        private object Extension(string text)
        {
            string inner = text.Trim().Substring(1, text.Trim().Length - 2).Trim();
            int space = inner.IndexOf(' ');
            string kind = space < 0 ? inner : inner.Substring(0, space);
            List<string> args = SplitArgs(space < 0 ? "" : inner.Substring(space + 1));
            switch (kind)
            {
                case "Binding":
                    var b = new Binding();
                    foreach (string arg in args)
                    {
                        int eq = arg.IndexOf('=');
                        if (eq < 0 || arg.StartsWith("{")) { b.Path = new PropertyPath(arg); continue; }
                        string k = arg.Substring(0, eq).Trim(), v = arg.Substring(eq + 1).Trim();
                        object value = v.StartsWith("{") ? Extension(v) : v;
                        // Only these keys are read here; others that Silverlight bindings accept,
                        // such as RelativeSource, FallbackValue or TargetNullValue, are ignored
                        // without error.
                        if (k == "Path") b.Path = new PropertyPath(v);
                        else if (k == "Mode") b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), v);
                        else if (k == "Source") b.Source = value;
                        else if (k == "ElementName") b.ElementName = v;
                        else if (k == "Converter") b.Converter = value as IValueConverter;
                        else if (k == "ConverterParameter") b.ConverterParameter = value;
                        else if (k == "StringFormat") b.StringFormat = v.Trim('\'');
                    }
                    return b;
                case "StaticResource":
                    return FindResource(args[0]);
                // Any other markup extension, such as TemplateBinding or RelativeSource, yields
                // null here, where Silverlight's parser resolves it.
                default:
                    return null;
            }
        }

        private static List<string> SplitArgs(string s)
        {
            var list = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || (s[i] == ',' && depth == 0))
                {
                    if (s.Substring(start, i - start).Trim().Length > 0) list.Add(s.Substring(start, i - start).Trim());
                    start = i + 1;
                }
                else if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
            }
            return list;
        }

        private object FindResource(string key)
        {
            for (int i = parents.Count - 1; i >= 0; i--)
            {
                var fe = parents[i] as FrameworkElement;
                var app = parents[i] as Application;
                ResourceDictionary r = fe != null ? fe.Resources : app != null ? app.Resources : parents[i] as ResourceDictionary;
                if (r != null && r.Contains(key)) return r[key];
            }
            if (Application.Current != null && Application.Current.Resources.Contains(key)) return Application.Current.Resources[key];
            if (Theme.Contains(key)) return Theme[key];
            // A missing key that starts with Phone gives null here instead of failing, unlike
            // Silverlight, which throws for any StaticResource it cannot find.
            if (key.StartsWith("Phone")) return null;
            throw new XamlParseException("Cannot find resource " + key);
        }

        /// <summary>The phone's theme resources (dark theme, blue accent).</summary>
        internal static ResourceDictionary Theme
        {
            get
            {
                if (theme != null) return theme;
                var t = new ResourceDictionary();
                foreach (string f in new[] { "Normal", "SemiBold", "SemiLight", "Light" }) t["PhoneFontFamily" + f] = new FontFamily("Segoe WP " + f);
                string[] sizes = { "Small", "Normal", "Medium", "MediumLarge", "Large", "ExtraLarge", "ExtraExtraLarge", "Huge" };
                double[] values = { 18.667, 20, 22.667, 25.333, 32, 42.667, 72, 186.667 };
                for (int i = 0; i < sizes.Length; i++) t["PhoneFontSize" + sizes[i]] = values[i];
                var colors = new Dictionary<string, Color> { { "Foreground", Colors.White }, { "Background", Colors.Black }, { "Accent", Color.FromArgb(255, 0x1B, 0xA1, 0xE2) }, { "Contrast", Colors.Black }, { "ContrastBackground", Colors.White }, { "Subtle", Color.FromArgb(255, 0x99, 0x99, 0x99) }, { "Chrome", Color.FromArgb(255, 0x1F, 0x1F, 0x1F) }, { "Disabled", Color.FromArgb(0x66, 255, 255, 255) }, { "Border", Colors.White } };
                foreach (var c in colors)
                {
                    t["Phone" + c.Key + "Color"] = c.Value;
                    t["Phone" + c.Key + "Brush"] = new SolidColorBrush(c.Value);
                }
                t["PhoneDarkThemeVisibility"] = Visibility.Visible;
                t["PhoneLightThemeVisibility"] = Visibility.Collapsed;
                t["PhoneHorizontalMargin"] = new Thickness(12, 0, 12, 0);
                t["PhoneVerticalMargin"] = new Thickness(0, 12, 0, 12);
                t["PhoneMargin"] = new Thickness(12);
                t["PhoneTouchTargetOverhang"] = new Thickness(12);
                t["PhoneBorderThickness"] = new Thickness(3);
                // These text styles are empty here, with no setters, while the phone's own styles
                // set font family, size and foreground.
                foreach (string s in new[] { "Normal", "Title1", "Title2", "Title3", "Large", "ExtraLarge", "GroupHeader", "Small", "Subtle", "Accent", "Contrast" })
                    t["PhoneText" + s + "Style"] = new Style(typeof(TextBlock));
                return theme = t;
            }
        }
    }
}
