/*
 * Adds an ImageSource dependency property to a Button, so XAML can set, style or bind an image on
 * it. The class itself only stores the value and never draws it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace QuaviVio
{
    public class ImageButton : System.Windows.Controls.Button
    {
        /// <summary>
        /// The null metadata gives the property no default value and no change callback.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ImageSourceProperty =
                System.Windows.DependencyProperty.Register(
                "ImageSource",
                typeof(System.Windows.Media.ImageSource),
                typeof(ImageButton),
                null);

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

    }
}
