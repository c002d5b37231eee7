/*
 * Builds the start page, where each radio button shows a picture loaded from the app's packaged
 * resources, and records the chosen radio on the shared App object before opening the radio page.
 * The app bar's rating button opens the marketplace review screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using Com.IXRONOR.Ads;


namespace QuaviVio
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// carica immagine di default del pulsante
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            // Each child is expected to be an ImageButton whose Content is a string, because that
            // string names the image resource; a button with content X loads Images/X_icon.jpg.
            foreach (var item in RadioImageButtons.Children)
            {
                var button = item as ImageButton;
                var imageUri = new System.Uri(string.Format("Images/{0}_icon.jpg", button.Content as String), UriKind.Relative);
                var imageStream = Application.GetResourceStream(imageUri);
                var imageSource = new BitmapImage();
                imageSource.SetSource(imageStream.Stream);
                // Close runs only after SetSource, since the bitmap is filled from this stream.
                imageStream.Stream.Close();
                button.ImageSource = imageSource;
            }
        }

        private void appbarRatingButton_Click(object sender, EventArgs e)
        {
            var task = new MarketplaceReviewTask();
            task.Show();
        }

        private void imageButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicks from any other kind of control are ignored.
            if (sender is ImageButton)
            {
                var radioId = (sender as ImageButton).Content as String;
                (Application.Current as App).RadioID = radioId;
                NavigationService.Navigate(new Uri("/Radio.xaml", UriKind.Relative));
            }

        }
    }
}
