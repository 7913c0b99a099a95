using System;
using Xunit;
using Xunit.Abstractions;

namespace Orders.Tests
{
    public class NoticeTests
    {
        readonly ITestOutputHelper _out;
        public NoticeTests(ITestOutputHelper o) => _out = o;

        [Fact]
        public void Explore()
        {
            using var app = new AppSession();
            _out.WriteLine(app.Render());
            app.Tap("PICKUP");
            _out.WriteLine(app.Render());
            app.Screen.Tap(4);
            _out.WriteLine(app.Render());
            foreach (var d in Orders.Host.HeadlessPlatform.Errors) _out.WriteLine(d.ToString());
        }
    }
}
