/*
 * Checks the MyPhone main pivot: the home summary, the device list and the system list. It also
 * holds Text and Texts, which DeviceTests imports. Texts walks the visual tree depth first and
 * collects each TextBlock's text in order, so list rows come out as label, value, label, value,
 * and tests filter them with i % 2 on that basis. Parallel runs are turned off for the assembly
 * because every test drives the one static PhoneHost.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyPhone.Tests
{
    public class HomeTests
    {
        [Fact]
        public void StartShowsThePivotWithHomeSummaryAndEachButtonOpensItsItem()
        {
            PhoneHost.Start(typeof(App));
            Assert.IsType<MainPage>(PhoneHost.Page);
            var pivot = (Selector)PhoneHost.Find("pivot");
            Assert.Equal(0, pivot.SelectedIndex);
            Assert.Equal("NOKIA Lumia 800", Text("homeView/lblDeviceName"));
            Assert.Equal(new[] { "Device manufacturer", "NOKIA", "Device name", "Lumia 800" }, Texts("homeView/btnDevice").Take(4));
            // Twelve texts are six label/value pairs.
            Assert.Equal(12, Texts("homeView/btnDevice").Count);
            // Even positions are the labels.
            Assert.Equal(new[] { "IP address", "Cellular mobile operator", "Network available" }, Texts("homeView/btnNetwork").Where((t, i) => i % 2 == 0));
            Assert.Equal(new[] { "OS version", "Continuous working time" }, Texts("homeView/btnSystem").Where((t, i) => i % 2 == 0));
            foreach (var b in new[] { "btnDevice", "btnSystem", "btnNetwork" })
            {
                PhoneHost.Tap("homeView/" + b);
                // Device, system and network move the pivot to indexes 1, 2 and 3.
                Assert.Equal(b == "btnDevice" ? 1 : b == "btnSystem" ? 2 : 3, pivot.SelectedIndex);
            }
        }

        [Fact]
        public void DeviceShowsNineteenRowsAndARowWithAUrlOpensItsPage()
        {
            PhoneHost.Start(typeof(App));
            List<string> rows = Texts("deviceView/listBox");
            // 38 texts are nineteen rows. The last text is an ID of five groups of eight hex
            // digits.
            Assert.Equal(38, rows.Count);
            Assert.Equal(new[] { "Device manufacturer", "NOKIA", "Device name", "Lumia 800", "Device total memory", "512.00 MB" }, rows.Take(6));
            Assert.Matches("^([0-9A-F]{8}-){4}[0-9A-F]{8}$", rows[37]);
            // Item 6 has no page, so tapping it stays on MainPage, while item 4 opens the
            // accelerometer page.
            PhoneHost.Tap("deviceView/listBox/6");
            Assert.IsType<MainPage>(PhoneHost.Page);
            PhoneHost.Tap("deviceView/listBox/4");
            Assert.Equal("Accelerometer", Text("title"));
            PhoneHost.Back();
            PhoneHost.Tap("deviceView/listBox/10");
            Assert.IsType<ViewDevice.VibrateView>(PhoneHost.Page);
        }

        [Fact]
        public void SystemShowsTenRowsAndTimeAndUptimeAdvance()
        {
            PhoneHost.Start(typeof(App));
            List<string> rows = Texts("systemView/listBox");
            // Twenty texts are ten rows. Index 17 holds a colour string, and the values at 5 and
            // 11 must both change within 3 s.
            Assert.Equal(20, rows.Count);
            Assert.Equal("#FF1BA1E2", rows[17]);
            Assert.True(PhoneHost.PumpUntil(() => Texts("systemView/listBox")[5] != rows[5] && Texts("systemView/listBox")[11] != rows[11], 3));
        }

        internal static string Text(string path)
        {
            // The cast throws if the element at the path is not a TextBlock.
            return ((TextBlock)PhoneHost.Find(path)).Text;
        }

        /// <summary>The texts shown under an element, in order.</summary>
        internal static List<string> Texts(string path)
        {
            var found = new List<string>();
            Collect(PhoneHost.Find(path), found);
            return found;
        }

        private static void Collect(DependencyObject e, List<string> found)
        {
            if (e is TextBlock) found.Add(((TextBlock)e).Text);
            // A parent's own text is added before its children's, and children are visited in
            // index order.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(e); i++) Collect(VisualTreeHelper.GetChild(e, i), found);
        }
    }
}
