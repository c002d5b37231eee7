/*
 * A second page whose only behavior is loading its XAML layout.
 */
using Microsoft.Phone.Controls;

namespace AdExample
{
    public partial class OtherPage : PhoneApplicationPage
    {
        public OtherPage()
        {
            InitializeComponent();
        }
    }
}
