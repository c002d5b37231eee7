// Stand-in for System.Windows.Controls (Silverlight for Windows Phone): panels, content and items controls, no layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum GridUnitType { Auto, Pixel, Star }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement owner;

        internal UIElementCollection(UIElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            owner.Orphan(this[index]);
            base.SetItem(index, item);
            owner.Adopt(item);
        }

        protected override void RemoveItem(int index)
        {
            UIElement old = this[index];
            base.RemoveItem(index);
            owner.Orphan(old);
        }

        protected override void ClearItems()
        {
            UIElement[] old = this.ToArray();
            base.ClearItems();
            foreach (UIElement e in old) owner.Orphan(e);
        }
    }

    public class Panel : FrameworkElement
    {
        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }

        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        internal override IEnumerable<UIElement> ChildElements
        {
            get { return Children; }
        }
    }

    public struct GridLength
    {
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }

        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel)
        {
        }

        public GridLength(double value, GridUnitType type) : this()
        {
            Value = value;
            GridUnitType = type;
        }

        public static GridLength Auto
        {
            get { return new GridLength(1, GridUnitType.Auto); }
        }

        internal static GridLength Parse(string s)
        {
            s = s.Trim();
            if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return Auto;
            if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), Globalization.CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, Globalization.CultureInfo.InvariantCulture));
        }
    }

    public class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class Grid : Panel
    {
        private static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        private static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        private static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        private static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static int GetRow(FrameworkElement element) { return (int)element.GetValue(RowProperty); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
        public static int GetColumn(FrameworkElement element) { return (int)element.GetValue(ColumnProperty); }
        public static void SetRowSpan(UIElement element, int value) { element.SetValue(RowSpanProperty, value); }
        public static void SetColumnSpan(UIElement element, int value) { element.SetValue(ColumnSpanProperty, value); }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Canvas : Panel
    {
        private static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);
        private static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), null);
        private static readonly DependencyProperty ZIndexProperty = DependencyProperty.RegisterAttached("ZIndex", typeof(int), typeof(Canvas), null);

        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
        public static double GetLeft(UIElement element) { return (double)element.GetValue(LeftProperty); }
        public static void SetTop(UIElement element, double length) { element.SetValue(TopProperty, length); }
        public static double GetTop(UIElement element) { return (double)element.GetValue(TopProperty); }
        public static void SetZIndex(UIElement element, int value) { element.SetValue(ZIndexProperty, value); }
    }

    public class Border : FrameworkElement
    {
        private UIElement child;
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }

        public UIElement Child
        {
            get { return child; }
            set { Orphan(child); child = value; Adopt(value); }
        }

        internal override IEnumerable<UIElement> ChildElements
        {
            get { if (child != null) yield return child; }
        }
    }

    public class Control : FrameworkElement
    {
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }
        public double FontSize { get; set; } = 20;
        public FontFamily FontFamily { get; set; }
        public bool IsEnabled { get; set; } = true;
        /// <summary>
        /// In this stub these alignment values, like the other layout properties, are only stored
        /// and never applied.
        /// </summary>
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        public VerticalAlignment VerticalContentAlignment { get; set; }

        /// <summary>
        /// Returns true without moving focus, where Silverlight returns false for a control that
        /// cannot take focus.
        /// </summary>
        public bool Focus()
        {
            return true;
        }
    }

    public class ContentControl : Control
    {
        private object content;
        private UIElement realised;
        private DataTemplate contentTemplate;

        public object Content
        {
            get { return content; }
            set { content = value; Realise(); }
        }

        public DataTemplate ContentTemplate
        {
            get { return contentTemplate; }
            set { contentTemplate = value; Realise(); }
        }

        private void Realise()
        {
            Orphan(realised);
            realised = content as UIElement;
            if (realised == null && content != null && contentTemplate != null)
            {
                var fe = contentTemplate.LoadContent() as FrameworkElement;
                if (fe != null) fe.DataContext = content;
                realised = fe;
            }
            Adopt(realised);
            // The old content is always given as null here, where Silverlight passes the previous
            // content.
            OnContentChanged(null, content);
        }

        protected virtual void OnContentChanged(object oldContent, object newContent)
        {
        }

        internal override IEnumerable<UIElement> ChildElements
        {
            get { if (realised != null) yield return realised; }
        }
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set { Orphan(content); content = value; Adopt(value); }
        }

        internal override IEnumerable<UIElement> ChildElements
        {
            get { if (content != null) yield return content; }
        }
    }

    public class Button : ButtonBase
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public Brush Foreground { get; set; }
        public double FontSize { get; set; } = 20;
        public FontFamily FontFamily { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }

    public class ItemCollection : ObservableCollection<object>
    {
    }

    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;
        private DataTemplate itemTemplate;
        internal readonly List<UIElement> Realised = new List<UIElement>();
        public ItemCollection Items { get; private set; }

        public ItemsControl()
        {
            Items = new ItemCollection();
            // Changes to Items are ignored while ItemsSource is set, where Silverlight throws on
            // such changes.
            Items.CollectionChanged += (s, e) => { if (itemsSource == null) Realise(); };
        }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                var old = itemsSource as INotifyCollectionChanged;
                if (old != null) old.CollectionChanged -= SourceChanged;
                itemsSource = value;
                var now = value as INotifyCollectionChanged;
                if (now != null) now.CollectionChanged += SourceChanged;
                Realise();
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set { itemTemplate = value; Realise(); }
        }

        internal IList<object> CurrentItems
        {
            get { return itemsSource != null ? itemsSource.Cast<object>().ToList() : Items.ToList(); }
        }

        private void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Dispatcher.CheckAccess()) Realise();
            else Dispatcher.BeginInvoke(Realise);
        }

        private void Realise()
        {
            foreach (UIElement e in Realised) Orphan(e);
            Realised.Clear();
            foreach (object item in CurrentItems)
            {
                UIElement e = item as UIElement;
                if (e == null && itemTemplate != null)
                {
                    var fe = itemTemplate.LoadContent() as FrameworkElement;
                    if (fe != null) fe.DataContext = item;
                    e = fe;
                }
                if (e == null) e = new TextBlock { Text = item == null ? "" : item.ToString() };
                Realised.Add(e);
                Adopt(e);
            }
            OnItemsChanged();
        }

        internal virtual void OnItemsChanged()
        {
        }

        internal override IEnumerable<UIElement> ChildElements
        {
            get { return Realised; }
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }

        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// Adds nothing to Selector here; Silverlight's ListBox also offers SelectionMode,
    /// SelectedItems and ScrollIntoView.
    /// </summary>
    public class ListBox : Selector
    {
    }

    /// <summary>
    /// Adds nothing to ContentControl here, where Silverlight's ScrollViewer has scroll offsets and
    /// ScrollToVerticalOffset.
    /// </summary>
    public class ScrollViewer : ContentControl
    {
    }

    public class ProgressBar : RangeBase
    {
        public bool IsIndeterminate { get; set; }
    }

    public class Slider : RangeBase
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
    }

    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public string Title { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void NavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        public System.Windows.Input.ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        protected virtual void OnClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }

        internal void PerformClick()
        {
            if (IsEnabled) OnClick();
        }
    }

    public class ToggleButton : ButtonBase
    {
        private bool? isChecked = false;
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                // A null value raises Unchecked here, where Silverlight raises the separate
                // Indeterminate event.
                RoutedEventHandler h = value == true ? Checked : Unchecked;
                if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        protected override void OnClick()
        {
            // A null IsChecked becomes true here, where Silverlight's toggle makes it false;
            // IsThreeState does not exist, so true always goes to false.
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class RangeBase : Control
    {
        private double value;
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;
        public double SmallChange { get; set; }
        public double LargeChange { get; set; }
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public double Value
        {
            get { return value; }
            // The value is stored without being coerced into Minimum and Maximum, where
            // Silverlight clamps it into that range.
            set
            {
                double old = this.value;
                this.value = value;
                if (old != value && ValueChanged != null) ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(old, value));
            }
        }
    }

    public class Selector : ItemsControl
    {
        private int selectedIndex = -1;
        private object selectedItem;
        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { Select(value); }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set { Select(CurrentItems.IndexOf(value)); }
        }

        /// <summary>Whether an item is always selected while there are items (Pivot, ListPicker).</summary>
        internal virtual bool AlwaysSelects
        {
            get { return false; }
        }

        private void Select(int index)
        {
            IList<object> items = CurrentItems;
            if (index >= items.Count) index = -1;
            object item = index < 0 ? null : items[index];
            if (index == selectedIndex && Equals(item, selectedItem)) return;
            object old = selectedItem;
            selectedIndex = index;
            selectedItem = item;
            OnSelectionChanged(new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, item == null ? new object[0] : new[] { item }));
        }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null) SelectionChanged(this, e);
        }

        internal override void OnItemsChanged()
        {
            IList<object> items = CurrentItems;
            int index = selectedItem == null ? -1 : items.IndexOf(selectedItem);
            if (index < 0 && AlwaysSelects && items.Count > 0) index = 0;
            Select(index);
        }
    }

    public class Popup : FrameworkElement
    {
        private UIElement child;
        private bool isOpen;
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public event EventHandler Opened;
        public event EventHandler Closed;

        public UIElement Child
        {
            get { return child; }
            set { Orphan(child); child = value; Adopt(value); }
        }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                if (isOpen == value) return;
                isOpen = value;
                Microsoft.Phone.PhoneHost.PopupChanged(this);
                EventHandler h = value ? Opened : Closed;
                if (h != null) h(this, EventArgs.Empty);
            }
        }

        internal override IEnumerable<UIElement> ChildElements
        {
            get { if (child != null) yield return child; }
        }
    }
}

