// Stand-in for Microsoft.Devices.Sensors: accelerometer and gyroscope report the X Y Z the host `set`s (accelerometer 0.1 0.2 -0.9; off: none).
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Phone;
using Microsoft.Xna.Framework;

namespace Microsoft.Devices.Sensors
{
    public interface ISensorReading
    {
        DateTimeOffset Timestamp { get; }
    }

    public class SensorReadingEventArgs<T> : EventArgs where T : ISensorReading
    {
        public T SensorReading { get; set; }
    }

    public struct AccelerometerReading : ISensorReading
    {
        public DateTimeOffset Timestamp { get; internal set; }
        public Vector3 Acceleration { get; internal set; }
    }

    public struct GyroscopeReading : ISensorReading
    {
        public DateTimeOffset Timestamp { get; internal set; }
        public Vector3 RotationRate { get; internal set; }
    }

    /// <summary>Started, a sensor reports its reading (from a thread of its own) soon after Start and whenever the host sets a new one.</summary>
    public abstract class SensorBase<T> where T : ISensorReading
    {
        private readonly string key;
        private readonly Vector3 rest;
        private bool started;
        public event EventHandler<SensorReadingEventArgs<T>> CurrentValueChanged;

        internal SensorBase(string key, Vector3 rest)
        {
            this.key = key;
            this.rest = rest;
        }

        /// <summary>
        /// Reports once about 20 ms after Start and again only when the host changes this sensor's
        /// setting, unlike the phone's sensors, which keep raising CurrentValueChanged every
        /// TimeBetweenUpdates while started.
        /// </summary>
        public void Start()
        {
            if (!Compass.Supported(key)) throw new InvalidOperationException("The sensor is not supported on this phone");
            if (started) return;
            started = true;
            PhoneHost.SettingChanged += SettingChanged;
            string value = PhoneHost.GetSetting(key, "");
            Task.Delay(20).ContinueWith(t => Report(value));
        }

        internal abstract T Reading(Vector3 value);

        private void SettingChanged(string k, string value)
        {
            if (k == key) Task.Run(() => Report(value));
        }

        private void Report(string value)
        {
            if (value == "off") return;
            float[] v = value.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            EventHandler<SensorReadingEventArgs<T>> h = CurrentValueChanged;
            if (h != null) h(this, new SensorReadingEventArgs<T> { SensorReading = Reading(v.Length == 3 ? new Vector3(v[0], v[1], v[2]) : rest) });
        }
    }

    public sealed class Accelerometer : SensorBase<AccelerometerReading>
    {
        /// <summary>At rest, face up: -1 g on Z.</summary>
        public Accelerometer() : base("accelerometer", new Vector3(0, 0, -1))
        {
        }

        public static bool IsSupported
        {
            get { return Compass.Supported("accelerometer"); }
        }

        internal override AccelerometerReading Reading(Vector3 value)
        {
            return new AccelerometerReading { Timestamp = DateTimeOffset.Now, Acceleration = value };
        }
    }

    public sealed class Gyroscope : SensorBase<GyroscopeReading>
    {
        public Gyroscope() : base("gyroscope", Vector3.Zero)
        {
        }

        public static bool IsSupported
        {
            get { return Compass.Supported("gyroscope"); }
        }

        internal override GyroscopeReading Reading(Vector3 value)
        {
            return new GyroscopeReading { Timestamp = DateTimeOffset.Now, RotationRate = value };
        }
    }

    /// <summary>
    /// Only IsSupported here, while the phone's Compass is a SensorBase&lt;CompassReading&gt; that
    /// can be started and gives compass readings.
    /// </summary>
    public sealed class Compass
    {
        public static bool IsSupported
        {
            get { return Supported("compass"); }
        }

        /// <summary>A plain phone has every sensor; `set KEY off` takes one away.</summary>
        internal static bool Supported(string key)
        {
            return PhoneHost.GetSetting(key, "") != "off";
        }
    }
}
