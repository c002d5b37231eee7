/*
 * Plain settable record for one entry in a device score ranking, carrying display figures and a
 * flag marking the current device.
 */
using Newtonsoft.Json;

namespace MyPhone.Model
{
    public class ScoreTop
    {
        public string DeviceName { get; set; }
        public int Score { get; set; }

        public double Width { get; set; }
        public double Popularity { get; set; }

        public double WidthPopularity { get; set; }

        public bool IsSelf { get; set; }
    }
}
