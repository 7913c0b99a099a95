using System;
using Microsoft.AppCenter.Crashes;

namespace Orders
{
    public static class CrashesHelper
    {
        /// <summary>
        /// Reports a handled error to App Center's crash monitoring.
        /// </summary>
        public static void TrackError(Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
}
