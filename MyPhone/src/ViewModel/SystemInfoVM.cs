/*
 * Builds the system information list for an InfoVM-based view model. It covers the OS and runtime
 * versions, the clock, time zone, boot time, uptime, language, theme, accent colour and an
 * anonymous account id. After building the list it starts a one-second dispatcher timer that
 * rewrites the clock and uptime entries in place. That update relies on those two entries staying
 * at positions 2 and 5 of the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Windows;
using Microsoft.Phone.Info;
using MyPhone.Model;

namespace MyPhone.ViewModel
{
    public class SystemInfoVM : InfoVM
    {
        private System.Windows.Threading.DispatcherTimer _timer;
        protected override ObservableCollection<Info> GetInfos()
        {
            string theme = "";
            // This resource is Visible only under the dark theme, so any other value is reported
            // as light.
            Visibility visibility = (Visibility)Application.Current.Resources["PhoneDarkThemeVisibility"];
            if (visibility == Visibility.Visible)
            {
                theme = Resources.AppResources.Dark;
            }
            else
            {
                theme = Resources.AppResources.Light;
            }
            string accentColor = "";
            System.Windows.Media.Color myAccent = (System.Windows.Media.Color)Application.Current.Resources["PhoneAccentColor"];
            accentColor = myAccent.ToString();

            string osVersion = Environment.OSVersion.Platform.ToString();
            // Versions above major 7 are reported under the name "WinNT" instead of the platform
            // enum name.
            if (Environment.OSVersion.Version.Major > 7)
            {
                osVersion = "WinNT";
            }


            // Order matters: the timer tick reads Infos by position, so adding or moving entries
            // before index 5 breaks the live clock and uptime. The "%K" format gives the local
            // offset, for example "UTC+08:00".
            var infos = new ObservableCollection<Info>
            {
                new Info { Name = Resources.AppResources.OSVersion, Content =osVersion+" - "+ Environment.OSVersion.Version.ToString()},
                new Info { Name = Resources.AppResources.CLRVersion, Content = Environment.Version.ToString()},
                new Info { Name = Resources.AppResources.Time, Content = GetCurrentTime()},
                new Info { Name = Resources.AppResources.TimeZone, Content = "UTC" + DateTimeOffset.Now.ToString("%K")},
                new Info { Name = Resources.AppResources.LastBootTime, Content = GetLaunchTime()},
                new Info { Name = Resources.AppResources.ContinuousWorkingTime, Content = GetWorkingTime()},
                new Info { Name = Resources.AppResources.Language, Content = System.Globalization.CultureInfo.CurrentCulture.DisplayName },
                new Info { Name = Resources.AppResources.Background, Content = theme },
                new Info { Name = Resources.AppResources.AccentColor, Content = accentColor },
                new Info { Name = Resources.AppResources.LiveID, Content = GetWindowsLiveAnonymousId()}
            };
            _timer = new System.Windows.Threading.DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1.0);
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Start();

            return infos;
        }

        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so Content can be updated here directly.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            Infos[2].Content = GetCurrentTime();
            Infos[5].Content = GetWorkingTime();

        }

        private string GetWorkingTime()
        {
            // Environment.TickCount counts milliseconds since the system started, so 90061000 ms
            // fills the day, hour, minute and second slots with 1, 1, 1 and 1.
            TimeSpan ts = TimeSpan.FromMilliseconds(Environment.TickCount);
            return string.Format("{0} {1} {2} {3} {4} {5} {6} {7}",
                ts.Days, Resources.AppResources.Days,
                ts.Hours, Resources.AppResources.Hours,
                ts.Minutes, Resources.AppResources.Minutes,
                ts.Seconds, Resources.AppResources.Seconds);
        }

        private string GetCurrentTime()
        {
            // DayOfWeek counts from Sunday as 0, which matches the order of this array.
            string[] week = { Resources.AppResources.Sunday, Resources.AppResources.Monday, Resources.AppResources.Tuesday, Resources.AppResources.Wednesday, Resources.AppResources.Thursday, Resources.AppResources.Friday, Resources.AppResources.Saturday };
            DateTime now = DateTime.Now;
            return now.ToString("yyyy-MM-dd HH:mm:ss") + " " + week[(int)DateTime.Now.DayOfWeek];
        }

        private string GetLaunchTime()
        {
            TimeSpan ts = TimeSpan.FromMilliseconds(Environment.TickCount);

            DateTime now = DateTime.Now;
            // The boot time is the current time minus the uptime.
            DateTime launchTime = now.AddSeconds(-ts.TotalSeconds);
            string[] week = { Resources.AppResources.Sunday, Resources.AppResources.Monday, Resources.AppResources.Tuesday, Resources.AppResources.Wednesday, Resources.AppResources.Thursday, Resources.AppResources.Friday, Resources.AppResources.Saturday };

            return launchTime.ToString("yyyy-MM-dd HH:mm:ss") + " " + week[(int)launchTime.DayOfWeek];
        }

        private string GetWindowsLiveAnonymousId()
        {
            string result = string.Empty;
            object value;
            // The value must have at least 34 characters. Characters 2 to 33 are regrouped as
            // 8-4-4-4-12 with hyphens, and each Insert offset counts the hyphens already added.
            // Otherwise an empty string is shown.
            if (UserExtendedProperties.TryGetValue("ANID", out value) && value != null && value.ToString().Length >= 34)
            {
                result = value.ToString().Substring(2, 32).Insert(8, "-").Insert(13, "-").Insert(18, "-").Insert(23, "-");
            }

            return result;
        }
    }
}
