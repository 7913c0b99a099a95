// Stand-in for Microsoft.AppCenter (with its Analytics and Crashes services). There is no App
// Center service to report to from here, so Start records which services were asked for and
// TrackError writes the error to standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly List<Type> _started = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            foreach (var service in services.Where(s => !_started.Contains(s)))
            {
                _started.Add(service);
            }
        }

        internal static bool IsStarted(Type service) => _started.Contains(service);
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Crashes)))
            {
                Console.Error.WriteLine($"[crashes] {exception}");
            }
        }
    }
}
