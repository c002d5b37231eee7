using System;
using System.IO.IsolatedStorage;

namespace MyPhone
{
    public static class Global
    {
        public static readonly Random Random = new Random();

        public static readonly string ServiceUrl = "http://myphone.example/score.php";

        /// <summary>
        /// The id this phone submits its scores under, made once and kept
        /// </summary>
        public static string UserId
        {
            get
            {
                // Created on first read and stored in application settings, so later reads give
                // the same id: 32 hex digits without dashes.
                var settings = IsolatedStorageSettings.ApplicationSettings;
                if (!settings.Contains("userId"))
                {
                    settings["userId"] = Guid.NewGuid().ToString("N");
                }
                return (string)settings["userId"];
            }
        }
    }
}
