using System;
using System.Globalization;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// Turns a profile image text into an image: a web address is loaded from there, anything
    /// else is a file name; an empty text gives no image.
    /// </summary>
    public class ProfileImageStringToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var image = value as string;
            if (string.IsNullOrEmpty(image))
            {
                return null;
            }

            return Uri.TryCreate(image, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                ? ImageSource.FromUri(uri)
                : ImageSource.FromFile(image);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
