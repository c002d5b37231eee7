/*
 * Shows location status and coordinates in four fixed rows: privacy note at index 0, state at 1,
 * longitude at 2, latitude at 3. The app bar's buttons drive everything: the two accuracy buttons
 * replace the watcher with a new one at the chosen accuracy and start it on a background thread,
 * and the close button stops it and blanks the rows. Watcher status and position events arrive off
 * the UI thread and are marshalled through the dispatcher before writing into Infos. GetInfos must
 * have run before any button is pressed, because starting the service stops the existing watcher
 * without a null check.
 */
using System;
using System.Device.Location;
using System.Windows;
using MyPhone.Resources;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Phone.Shell;


namespace MyPhone.ViewModel
{
    public class GPSVM : InfoVM
    {
        /// <summary>
        /// Replaced on every start; the instance made in GetInfos is never started and exists so
        /// the first Stop call has a target.
        /// </summary>
        private GeoCoordinateWatcher _watcher;
        private ApplicationBar _appBar;

        protected override ObservableCollection<Model.Info> GetInfos()
        {
            // Creating a watcher here lets StartLocationService call Stop on the field before the
            // first real start.
            _watcher = new GeoCoordinateWatcher();
            var itemList = new ObservableCollection<Model.Info>();
            itemList.Add(new Model.Info() { Name = AppResources.PrivacyStatement, Content = AppResources.PrivacyStatementContent });
            itemList.Add(new Model.Info() { Name = AppResources.State, Content = "GPS " + AppResources.Closed });
            itemList.Add(new Model.Info() { Name = AppResources.Longitude, Content = " " });
            itemList.Add(new Model.Info() { Name = AppResources.Latitude, Content = " " });
            return itemList;
        }

        /// <summary>
        /// Builds a fresh watcher because accuracy is fixed at construction, hooks its events, then
        /// starts it without blocking the UI thread.
        /// </summary>
        private void StartLocationService(GeoPositionAccuracy accuracy)
        {
            // Stops the previous watcher so only the new one delivers updates to the rows.
            _watcher.Stop();
            _watcher = new GeoCoordinateWatcher(accuracy);
            // GeoCoordinateWatcher measures this in meters, so PositionChanged is raised only
            // after the device moves about 20 m.
            _watcher.MovementThreshold = 20;
            _watcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(_watcher_StatusChanged);
            _watcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(_watcher_PositionChanged);

            // Infos[1] is the state row; it shows "launching" until a status event or a failure
            // overwrites it.
            Infos[1].Content = "GPS " + AppResources.Launching;

            // TryStart can block for up to the 30-second timeout, so it runs on its own thread.
            ParameterizedThreadStart tryStart = new ParameterizedThreadStart(x =>
            {
                // A false result means the watcher did not start within 30 seconds; the state row
                // is updated through the dispatcher because this code is on the worker thread.
                if (!_watcher.TryStart(true, TimeSpan.FromSeconds(30)))
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        Infos[1].Content = "GPS " + AppResources.FailedToLaunch;
                    });
                }
                return;
            });
            new Thread(tryStart).Start();

        }
        /// <summary>
        /// Stops the watcher if present and resets the state row and both coordinate rows to their
        /// initial text.
        /// </summary>
        private void StopLocationService()
        {
            if (_watcher != null)
            {
                _watcher.Stop();
            }
            Infos[1].Content = "GPS " + AppResources.Closed;
            Infos[2].Content = " ";
            Infos[3].Content = " ";
        }

        /// <summary>
        /// Raised off the UI thread, so the rows are written through the dispatcher; "0.000" rounds
        /// to three decimals, e.g. 121.47372 becomes "121.474".
        /// </summary>
        private void _watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                Infos[2].Content = e.Position.Location.Longitude.ToString("0.000");
                Infos[3].Content = e.Position.Location.Latitude.ToString("0.000");
            });
        }

        /// <summary>
        /// Maps each watcher status to a state-row text on the UI thread.
        /// </summary>
        private void _watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                switch (e.Status)
                {
                    case GeoPositionStatus.Disabled:
                        // A disabled status is split by permission: denied access shows the denied
                        // text, and any other cause shows unavailable.
                        if (_watcher.Permission == GeoPositionPermission.Denied)
                            Infos[1].Content = "GPS " + AppResources.Denied;
                        else
                            Infos[1].Content = "GPS " + AppResources.Unavailable;
                        break;
                    case GeoPositionStatus.Initializing:
                        Infos[1].Content = "GPS " + AppResources.Initializing;
                        break;
                    case GeoPositionStatus.NoData:
                        Infos[1].Content = "GPS " + AppResources.NoData;
                        break;
                    case GeoPositionStatus.Ready:
                        Infos[1].Content = "GPS " + AppResources.Ready;
                        break;
                }
            });
        }

        /// <summary>
        /// Builds the bar once and caches it, so later calls return the same instance and the click
        /// handlers are not attached again.
        /// </summary>
        public ApplicationBar GetAppBar()
        {
            if (_appBar != null)
                return _appBar;
            _appBar = new ApplicationBar();
            _appBar.Mode = ApplicationBarMode.Default;
            _appBar.Opacity = 1d;
            _appBar.IsVisible = true;
            _appBar.IsMenuEnabled = true;

            ApplicationBarIconButton lowAccuracyButton = new ApplicationBarIconButton();
            lowAccuracyButton.IconUri = new Uri("/Assets/appbar.smile.1.rest.png", UriKind.Relative);
            // Default accuracy is the option labelled as low accuracy.
            lowAccuracyButton.Click += new EventHandler((a, b) => StartLocationService(GeoPositionAccuracy.Default));
            lowAccuracyButton.Text = AppResources.LowAccuracy;

            ApplicationBarIconButton highAccuracyButton = new ApplicationBarIconButton();
            highAccuracyButton.IconUri = new Uri("/Assets/appbar.smile.10.rest.png", UriKind.Relative);
            highAccuracyButton.Click += new EventHandler((a, b) => StartLocationService(GeoPositionAccuracy.High));
            highAccuracyButton.Text = AppResources.HighAccuracy;


            ApplicationBarIconButton closeButton = new ApplicationBarIconButton();
            closeButton.IconUri = new Uri("/Assets/appbar.close.rest.png", UriKind.Relative);
            closeButton.Click += new EventHandler((a, b) => StopLocationService());
            closeButton.Text = AppResources.Close;

            // The order of the three Add calls sets the order of the buttons on the bar.
            _appBar.Buttons.Add(lowAccuracyButton);
            _appBar.Buttons.Add(highAccuracyButton);
            _appBar.Buttons.Add(closeButton);

            return _appBar;
        }
    }
}
