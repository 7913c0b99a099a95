using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// The date picker of the timed-order dialog, with the Title its picker dialog shows.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title),
            typeof(string), typeof(CustomDatePicker), null);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }
}
