/*
 * Resolves its input to a NotificationType, then picks the output by the binding's target type: a
 * Color target gets a color, and every other target gets an icon glyph string. Colors are looked
 * up in Application.Current.Resources at conversion time, with a fixed fallback color when there
 * is no application, the key is missing or its value is not a Color.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// Turns a NotificationType (or its name) into its icon glyph for a Text, or its color for a
    /// Color target: OkColor for success, ErrorColor for errors, WarningColor for warnings and
    /// AccentColor for the rest.
    /// </summary>
    public class NotificationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Default for null, unparsable or other-typed input, which therefore gets the bell
            // glyph and the accent color.
            var type = NotificationType.Notification;
            // Strings are parsed case-insensitively, so "warning" and "Warning" both give Warning;
            // Enum.TryParse also accepts numeric strings such as "2".
            if (value is NotificationType notificationType)
            {
                type = notificationType;
            }
            else if (value is string name && Enum.TryParse(name, true, out NotificationType parsed))
            {
                type = parsed;
            }

            // An exact type match, so a target such as object or string falls through to the
            // glyph.
            if (targetType == typeof(Color))
            {
                return GetColor(type);
            }

            return GetGlyph(type);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static string GetGlyph(NotificationType type)
        {
            switch (type)
            {
                case NotificationType.Confirmation:
                case NotificationType.Success:
                    return MobileOrderIconFont.CheckCircle;
                case NotificationType.Error:
                    return MobileOrderIconFont.CancelCircle;
                case NotificationType.Warning:
                    return MobileOrderIconFont.AlertTriangle;
                case NotificationType.Delivery:
                    return MobileOrderIconFont.Car;
                case NotificationType.Pickup:
                    return MobileOrderIconFont.Bag;
                default:
                    return MobileOrderIconFont.Bell;
            }
        }

        /// <summary>
        /// Delivery and Pickup have glyphs of their own but share the accent color with the default
        /// case.
        /// </summary>
        private static Color GetColor(NotificationType type)
        {
            switch (type)
            {
                case NotificationType.Confirmation:
                case NotificationType.Success:
                    return GetResourceColor("OkColor", Color.Green);
                case NotificationType.Error:
                    return GetResourceColor("ErrorColor", Color.Red);
                case NotificationType.Warning:
                    return GetResourceColor("WarningColor", Color.Orange);
                default:
                    return GetResourceColor("AccentColor", Color.Black);
            }
        }

        private static Color GetResourceColor(string key, Color fallback)
        {
            // Looked up once for each conversion rather than bound dynamically, so a later change
            // to the resource does not recolor values already converted.
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) && value is Color color
                ? color
                : fallback;
        }
    }
}
