// Stand-in for the phone's devices (Microsoft.Devices: vibration, camera; Microsoft.Devices.Radio): what the host `set`s, and each vibration said.
using System;
using Microsoft.Phone;

namespace Microsoft.Devices
{
    public enum CameraType { Primary, FrontFacing }

    public abstract class Camera
    {
        /// <summary>A plain phone has a primary camera and no front one (`set camera off`, `set frontcamera on`).</summary>
        public static bool IsCameraTypeSupported(CameraType type)
        {
            return type == CameraType.Primary ? PhoneHost.GetFlag("camera", true) : PhoneHost.GetFlag("frontcamera", false);
        }
    }

    public sealed class VibrateController
    {
        private static readonly VibrateController instance = new VibrateController();

        public static VibrateController Default
        {
            get { return instance; }
        }

        /// <summary>Vibrates for the given time (at most 5 s, as on the phone); the phone says each start and its length.</summary>
        public void Start(TimeSpan duration)
        {
            if (duration < TimeSpan.Zero || duration > TimeSpan.FromSeconds(5)) throw new ArgumentOutOfRangeException("duration");
            PhoneHost.Say("vibrate " + (int)duration.TotalMilliseconds + " ms");
        }
    }
}

namespace Microsoft.Devices.Radio
{
    public class RadioDisabledException : Exception
    {
    }

    public sealed class FMRadio
    {
        private static readonly FMRadio instance = new FMRadio();

        /// <summary>The radio; throws when the phone has none (`set fmradio off`).</summary>
        public static FMRadio Instance
        {
            get
            {
                if (!PhoneHost.GetFlag("fmradio", true)) throw new RadioDisabledException();
                return instance;
            }
        }
    }
}
