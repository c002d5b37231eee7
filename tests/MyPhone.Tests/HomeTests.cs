using System;
using Microsoft.Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyPhone.Tests
{
    public class HomeTests
    {
        [Fact]
        public void Debug()
        {
            PhoneHost.Start(typeof(App));
            try { new MainPage(); } catch (Exception e) { Console.WriteLine(e); }
        }
    }
}
