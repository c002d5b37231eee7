// Stand-in for System.Windows.Data (Silverlight): one-way {Binding Path} from the DataContext, following INotifyPropertyChanged.
using System;
using System.ComponentModel;
using System.Globalization;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay, OneTime, TwoWay }

    public class Binding
    {
        public PropertyPath Path { get; set; }
        /// <summary>
        /// Mode is stored but BindingExpression never reads it, so TwoWay writes nothing back to
        /// the source as Silverlight would.
        /// </summary>
        public BindingMode Mode { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }

        public Binding()
        {
        }

        public Binding(string path)
        {
            Path = new PropertyPath(path);
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class BindingExpression
    {
        private readonly FrameworkElement element;
        internal readonly string Target;
        private readonly Binding binding;
        private INotifyPropertyChanged watched;

        internal BindingExpression(FrameworkElement element, string target, Binding binding)
        {
            this.element = element;
            this.Target = target;
            this.binding = binding;
        }

        internal void Apply()
        {
            object source = binding.Source;
            if (source == null && binding.ElementName != null) source = element.FindName(binding.ElementName);
            if (source == null)
            {
                var p = element.parent as FrameworkElement;
                source = Target == "DataContext" ? (p == null ? null : p.DataContext) : element.DataContext;
            }
            string path = binding.Path == null ? "" : binding.Path.Path;
            object value = source;
            object owner = null;
            string last = null;
            foreach (string part in path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null) break;
                owner = value;
                last = part;
                var pi = value.GetType().GetProperty(part);
                value = pi == null ? null : pi.GetValue(value);
            }
            Watch(owner as INotifyPropertyChanged ?? (path.Contains(".") ? null : source as INotifyPropertyChanged));
            // The converter gets typeof(object) as targetType here, where Silverlight passes the
            // type of the bound target property.
            if (binding.Converter != null) value = binding.Converter.Convert(value, typeof(object), binding.ConverterParameter, CultureInfo.CurrentCulture);
            if (binding.StringFormat != null && value != null) value = string.Format(binding.StringFormat.Contains("{") ? binding.StringFormat : "{0:" + binding.StringFormat + "}", value);
            System.Windows.Markup.XamlLoader.SetProperty(element, Target, value);
        }

        private void Watch(INotifyPropertyChanged source)
        {
            if (watched == source) return;
            if (watched != null) watched.PropertyChanged -= Changed;
            watched = source;
            if (watched != null) watched.PropertyChanged += Changed;
        }

        private void Changed(object sender, PropertyChangedEventArgs e)
        {
            if (element.Dispatcher.CheckAccess()) Apply();
            else element.Dispatcher.BeginInvoke(Apply);
        }
    }
}
