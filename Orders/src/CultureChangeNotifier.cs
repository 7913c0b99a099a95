/*
 * Relays a static Changed event, raised by Notify, to each instance's CultureChanged event along
 * with the new culture.
 */
using System;
using System.Globalization;

namespace Orders
{
    public class CultureChangeEventArgs : EventArgs
    {
        public CultureChangeEventArgs(CultureInfo newCulture) => NewCulture = newCulture;

        public CultureInfo NewCulture { get; }
    }

    /// <summary>
    /// Tells its listener when CultureHelper changes the app's culture.
    /// </summary>
    public class CultureChangeNotifier
    {
        /// <summary>
        /// Static, so every notifier created subscribes to this same event, and a single Notify
        /// reaches them all.
        /// </summary>
        static event EventHandler<CultureChangeEventArgs> Changed;

        /// <summary>
        /// The sender becomes this instance, so listeners see their own notifier instead of the
        /// null that Notify passes.
        /// </summary>
        public CultureChangeNotifier() => Changed += (sender, args) => CultureChanged?.Invoke(this, args);

        public event EventHandler<CultureChangeEventArgs> CultureChanged;

        internal static void Notify(CultureInfo culture) => Changed?.Invoke(null, new CultureChangeEventArgs(culture));
    }
}
