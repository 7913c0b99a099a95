// Stands in for the app's backend server: `dotnet run --project stubs/Server` serves it on
// 127.0.0.1 with the port of appsettings.json (default 5080).
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Orders.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var config = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: true)
                .AddCommandLine(args)
                .Build();
            var port = config.GetValue("Port", 5080);
            var seed = config["Seed"];
            var app = ServerHost.Start(port, string.IsNullOrEmpty(seed) ? null : System.IO.Path.Combine(AppContext.BaseDirectory, seed));
            Console.WriteLine($"Orders server stand-in listening on {ServerHost.BaseUrl(app)}");
            app.WaitForShutdown();
        }
    }
}
