// Stand-in for System.Device.Location (the phone's location service): reports the position the host `set`s (gps LAT LON, or gps off).
using System;
using System.Globalization;
using Microsoft.Phone;

namespace System.Device.Location
{
    public enum GeoPositionAccuracy { Default, High }
    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }
    public enum GeoPositionPermission { Unknown, Granted, Denied }

    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate(double.NaN, double.NaN);
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// Latitude and longitude are not range-checked here. The real GeoCoordinate throws for
        /// values outside -90..90 and -180..180.
        /// </summary>
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }

    public class GeoPosition<T>
    {
        public DateTimeOffset Timestamp { get; set; }
        public T Location { get; set; }

        public GeoPosition(DateTimeOffset timestamp, T position)
        {
            Timestamp = timestamp;
            Location = position;
        }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPosition<T> Position { get; private set; }

        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatus Status { get; private set; }

        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status)
        {
            Status = status;
        }
    }

    public class GeoCoordinateWatcher
    {
        private bool started;
        /// <summary>
        /// This is ignored in this stub: every valid `set gps` is reported, however small the move.
        /// </summary>
        public double MovementThreshold { get; set; }
        public GeoPositionStatus Status { get; private set; } = GeoPositionStatus.Disabled;
        public GeoPosition<GeoCoordinate> Position { get; private set; } = new GeoPosition<GeoCoordinate>(DateTimeOffset.MinValue, GeoCoordinate.Unknown);
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public GeoCoordinateWatcher() : this(GeoPositionAccuracy.Default)
        {
        }

        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy)
        {
        }

        /// <summary>Denied while the phone's location service is off (`set gps off`).</summary>
        public GeoPositionPermission Permission
        {
            get { return PhoneHost.GetSetting("gps", "") == "off" ? GeoPositionPermission.Denied : GeoPositionPermission.Granted; }
        }

        /// <summary>Starts the service: Initializing, then Ready with the set position, NoData without one, Disabled when off.</summary>
        public bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout)
        {
            if (!started)
            {
                started = true;
                PhoneHost.SettingChanged += SettingChanged;
                SetStatus(GeoPositionStatus.Initializing);
                Report(PhoneHost.GetSetting("gps", ""));
                if (Status == GeoPositionStatus.Disabled) Stop();
            }
            return Status != GeoPositionStatus.Disabled;
        }

        public void Stop()
        {
            started = false;
            PhoneHost.SettingChanged -= SettingChanged;
            Status = GeoPositionStatus.Disabled;
        }

        private void SettingChanged(string key, string value)
        {
            if (key == "gps" && started) Report(value);
        }

        private void Report(string value)
        {
            string[] p = value.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            double lat, lon;
            if (value == "off") SetStatus(GeoPositionStatus.Disabled);
            else if (p.Length < 2 || !double.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat) || !double.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon)) SetStatus(GeoPositionStatus.NoData);
            else
            {
                SetStatus(GeoPositionStatus.Ready);
                Position = new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, new GeoCoordinate(lat, lon));
                if (PositionChanged != null) PositionChanged(this, new GeoPositionChangedEventArgs<GeoCoordinate>(Position));
            }
        }

        private void SetStatus(GeoPositionStatus status)
        {
            if (Status == status) return;
            Status = status;
            if (StatusChanged != null) StatusChanged(this, new GeoPositionStatusChangedEventArgs(status));
        }
    }
}
