using System;
using System.IO;
using Orders.Host;
using Xunit;

namespace Orders.Tests
{
    public class StoreTests
    {
        [Fact]
        public void Explore()
        {
            using var app = new AppSession();
            var log = new StringWriter();
            void Show(string what) { log.WriteLine("== " + what); log.WriteLine(app.Render()); foreach (var e in HeadlessPlatform.Errors) log.WriteLine("ERR " + e); HeadlessPlatform.Errors.Clear(); }
            try
            {
                Show("start");
                app.Tap("PICKUP");
                Show("pickup");
                app.Tap("Pin: Downtown");
                Show("pin");
                app.Tap("Downtown Burbank |");
                Show("card");
            }
            finally { File.WriteAllText("/tmp/store/explore.txt", log.ToString()); }
        }
    }
}
