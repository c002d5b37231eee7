// Stand-in for Microsoft.Phone.Tasks: each launcher's Show() is recorded by the phone, which then leaves the app.
using System;
using System.Linq;

namespace Microsoft.Phone.Tasks
{
    public enum ConnectionSettingsType { WiFi, Bluetooth, Cellular, AirplaneMode }
    public enum MarketplaceContentType { Applications = 1, Music = 2 }

    /// <summary>What every launcher does: the phone records it and leaves the app.</summary>
    public abstract class LauncherBase
    {
        public void Show()
        {
            PhoneHost.Launch(this);
        }

        public override string ToString()
        {
            return GetType().Name + string.Concat(GetType().GetProperties().Select(p => " " + p.Name + "=" + p.GetValue(this)));
        }
    }

    public sealed class ConnectionSettingsTask : LauncherBase
    {
        public ConnectionSettingsType ConnectionSettingsType { get; set; }
    }

    public sealed class MarketplaceReviewTask : LauncherBase
    {
    }

    public sealed class MarketplaceDetailTask : LauncherBase
    {
        public MarketplaceContentType ContentType { get; set; } = MarketplaceContentType.Applications;
        public string ContentIdentifier { get; set; }
    }

    public sealed class PhoneCallTask : LauncherBase
    {
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }
    }

    public sealed class WebBrowserTask : LauncherBase
    {
        public string URL { get; set; }
    }
}
