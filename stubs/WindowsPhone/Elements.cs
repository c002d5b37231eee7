// Stand-in for Silverlight's element tree (System.Windows): parents, names, DataContext, resources, Loaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }

    public struct Thickness
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform)
        {
        }

        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public override string ToString()
        {
            return Left + "," + Top + "," + Right + "," + Bottom;
        }
    }

    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point(double x, double y) : this()
        {
            X = x; Y = y;
        }
    }

    public struct Size
    {
        public double Width { get; set; }
        public double Height { get; set; }

        public Size(double width, double height) : this()
        {
            Width = width; Height = height;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }

        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class UIElement : DependencyObject
    {
        internal UIElement parent;
        internal bool isLoaded;
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public Projection Projection { get; set; }
        public bool IsHitTestVisible { get; set; } = true;
        public Size DesiredSize { get; internal set; }

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<GestureEventArgs> Hold;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;

        /// <summary>The elements directly below this one in the tree.</summary>
        internal virtual IEnumerable<UIElement> ChildElements
        {
            get { yield break; }
        }

        /// <summary>
        /// The three events are raised on this element alone. Real Silverlight routes them up
        /// through the parents.
        /// </summary>
        internal void RaiseTap()
        {
            if (MouseLeftButtonDown != null) MouseLeftButtonDown(this, new MouseButtonEventArgs { OriginalSource = this });
            if (MouseLeftButtonUp != null) MouseLeftButtonUp(this, new MouseButtonEventArgs { OriginalSource = this });
            if (Tap != null) Tap(this, new GestureEventArgs { OriginalSource = this });
        }

        /// <summary>
        /// UpdateLayout and Measure do nothing in this stub, so DesiredSize is never set. Real
        /// Silverlight runs a layout pass here.
        /// </summary>
        public void UpdateLayout()
        {
        }

        public void Measure(Size availableSize)
        {
        }

        internal void Adopt(UIElement child)
        {
            if (child == null) return;
            child.parent = this;
            var fe = child as FrameworkElement;
            if (fe != null) fe.InheritedContextChanged();
            if (isLoaded) Microsoft.Phone.PhoneHost.PostLoaded(child);
        }

        internal void Orphan(UIElement child)
        {
            if (child == null || child.parent != this) return;
            child.parent = null;
            Microsoft.Phone.PhoneHost.Unload(child);
        }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        private ResourceDictionary resources;
        private Style style;
        internal Dictionary<string, object> NameScope;
        internal readonly List<BindingExpression> Bindings = new List<BindingExpression>();

        public string Name { get; set; }
        public object Tag { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public double MinWidth { get; set; }
        public double MinHeight { get; set; }
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public double MaxHeight { get; set; } = double.PositiveInfinity;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }

        public double ActualWidth
        {
            // Without a set Width this stub gives 480, and 800 for the height. In real Silverlight
            // the actual size comes from layout and is 0 before it.
            get { return double.IsNaN(Width) ? 480 : Width; }
        }

        public double ActualHeight
        {
            get { return double.IsNaN(Height) ? 800 : Height; }
        }

        public DependencyObject Parent
        {
            get { return parent; }
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event EventHandler LayoutUpdated;

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public Style Style
        {
            get { return style; }
            set { style = value; if (value != null) value.ApplyTo(this); }
        }

        public object DataContext
        {
            get
            {
                if (hasDataContext) return dataContext;
                var p = parent as FrameworkElement;
                return p == null ? null : p.DataContext;
            }
            set
            {
                dataContext = value;
                hasDataContext = true;
                ContextChanged();
            }
        }

        internal void InheritedContextChanged()
        {
            BindingExpression own = Bindings.FirstOrDefault(b => b.Target == "DataContext");
            if (own != null) own.Apply();
            else if (!hasDataContext) ContextChanged();
        }

        private void ContextChanged()
        {
            foreach (BindingExpression b in Bindings.Where(b => b.Target != "DataContext").ToArray()) b.Apply();
            foreach (UIElement c in ChildElements.ToArray())
            {
                var fe = c as FrameworkElement;
                if (fe != null) fe.InheritedContextChanged();
            }
        }

        public object FindName(string name)
        {
            for (UIElement e = this; e != null; e = e.parent)
            {
                var fe = e as FrameworkElement;
                object found;
                if (fe != null && fe.NameScope != null)
                    return fe.NameScope.TryGetValue(name, out found) ? found : null;
            }
            return null;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            var b = new BindingExpression(this, dp.Name, binding);
            Bindings.Add(b);
            b.Apply();
            return b;
        }

        internal void RaiseLoaded()
        {
            if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
            // LayoutUpdated fires once here, together with Loaded. In real Silverlight it follows
            // each layout pass.
            if (LayoutUpdated != null) LayoutUpdated(this, EventArgs.Empty);
        }

        internal void RaiseUnloaded()
        {
            if (Unloaded != null) Unloaded(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class ResourceDictionary : IDictionary<object, object>
    {
        private readonly Dictionary<object, object> items = new Dictionary<object, object>();

        public object this[object key]
        {
            get { object v; return items.TryGetValue(key, out v) ? v : null; }
            set { items[key] = value; }
        }

        public ICollection<object> Keys { get { return items.Keys; } }
        public ICollection<object> Values { get { return items.Values; } }
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void Add(object key, object value) { items.Add(key, value); }
        public void Add(KeyValuePair<object, object> item) { items.Add(item.Key, item.Value); }
        public bool Contains(object key) { return items.ContainsKey(key); }
        public bool Contains(KeyValuePair<object, object> item) { return items.ContainsKey(item.Key); }
        public bool ContainsKey(object key) { return items.ContainsKey(key); }
        public bool Remove(object key) { return items.Remove(key); }
        public bool Remove(KeyValuePair<object, object> item) { return items.Remove(item.Key); }
        public bool TryGetValue(object key, out object value) { return items.TryGetValue(key, out value); }
        public void Clear() { items.Clear(); }
        public void CopyTo(KeyValuePair<object, object>[] array, int index) { ((ICollection<KeyValuePair<object, object>>)items).CopyTo(array, index); }
        public IEnumerator<KeyValuePair<object, object>> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Style
    {
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public List<Setter> Setters { get; } = new List<Setter>();

        public Style()
        {
        }

        public Style(Type targetType)
        {
            TargetType = targetType;
        }

        internal void ApplyTo(object target)
        {
            if (BasedOn != null) BasedOn.ApplyTo(target);
            // Setter.Property is taken as a property-name string here. In real Silverlight it is a
            // DependencyProperty.
            foreach (Setter s in Setters) System.Windows.Markup.XamlLoader.SetProperty(target, s.Property as string, s.Value);
        }
    }

    public class Setter
    {
        public object Property { get; set; }
        public object Value { get; set; }
    }

    public class DataTemplate
    {
        internal System.Xml.Linq.XElement Xaml;
        internal System.Windows.Markup.XamlLoader Loader;

        public DependencyObject LoadContent()
        {
            return Loader == null ? null : Loader.LoadTemplate(Xaml) as DependencyObject;
        }
    }

    public class PropertyPath
    {
        public string Path { get; private set; }

        public PropertyPath(string path)
        {
            Path = path;
        }

        public PropertyPath(object parameter)
        {
            Path = parameter == null ? null : parameter.ToString();
        }
    }

    public class Duration
    {
        public TimeSpan TimeSpan { get; private set; }
        /// <summary>
        /// This is always true in this stub, which has no Automatic or Forever duration. The real
        /// Duration is a struct whose HasTimeSpan is false for those.
        /// </summary>
        public bool HasTimeSpan { get { return true; } }

        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public static implicit operator Duration(TimeSpan timeSpan)
        {
            return new Duration(timeSpan);
        }
    }

    public class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }

    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel, Yes, No }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // The host answers here, and no dialog is shown to the user.
            return Microsoft.Phone.PhoneHost.AskMessageBox(messageBoxText, caption, button);
        }
    }
}

namespace System.Windows.Input
{

    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }

        /// <summary>
        /// This always returns (0, 0) in this stub, and MouseEventArgs.GetPosition below does the
        /// same. The real methods give the touch point relative to the element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return new Point();
        }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        public Point GetPosition(UIElement relativeTo)
        {
            return new Point();
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public System.IO.Stream Stream { get; private set; }
        public string ContentType { get; private set; }

        public StreamResourceInfo(System.IO.Stream stream, string contentType)
        {
            Stream = stream;
            ContentType = contentType;
        }
    }
}

namespace System.Windows.Documents
{
    public class Run
    {
        public string Text { get; set; }
    }

    public class LineBreak
    {
    }
}
