// Stand-in for the phone controls the XAML needs (Microsoft.Phone.Controls: Pivot, and the Silverlight Toolkit's ListPicker, TransitionFrame).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Phone.Controls
{
    public class Pivot : Selector
    {
        public object Title { get; set; }

        internal override bool AlwaysSelects
        {
            get { return true; }
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class ListPicker : Selector
    {
        public object Header { get; set; }
        public string FullModeHeader { get; set; }

        internal override bool AlwaysSelects
        {
            get { return true; }
        }
    }

    public class ListPickerItem : ContentControl
    {
    }

    /// <summary>
    /// No page transitions play here, while the toolkit's frame animates navigation between pages.
    /// </summary>
    public class TransitionFrame : PhoneApplicationFrame
    {
    }
}
