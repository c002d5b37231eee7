/*
 * Code-behind for a list view whose only logic sets the list's bottom margin to the given height,
 * e.g. 50 reserves 50 units.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace MyPhone.Sprite
{
    public partial class NetworkView : UserControl
    {
        public NetworkView()
        {
            InitializeComponent();
        }

        public void SetAdHeight(double height)
        {
            listBox.Margin = new Thickness(0, 0, 0, height);
        }
    }
}
