/*
 * Shows a rating as a single icon-font label. The label's text is rebuilt as a string of star
 * glyphs whenever Value or Max changes, and once in the constructor so the defaults show before
 * any binding arrives.
 */
using System.Text;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A read-only rating: Max icon stars, filled up to Value, with a half star for a half.
    /// </summary>
    public class Rating : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value),
            typeof(double), typeof(Rating), 0d, propertyChanged: (b, o, n) => ((Rating)b).ShowValue());

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly BindableProperty MaxProperty = BindableProperty.Create(nameof(Max),
            typeof(int), typeof(Rating), 5, propertyChanged: (b, o, n) => ((Rating)b).ShowValue());

        public int Max
        {
            get { return (int)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        private readonly Label _stars;

        public Rating()
        {
            // The 20-point icon label is the only child; every star lives in its one Text.
            _stars = IconLabel.Create(20);
            _stars.SetDynamicResource(Label.TextColorProperty, "AccentColor");
            Content = _stars;
            ShowValue();
        }

        private void ShowValue()
        {
            var stars = new StringBuilder();
            // Example: Value 3.5 with Max 5 gives full stars for i = 1 to 3, a half star at i = 4
            // because 3.5 >= 3.5, and an empty star at 5. Value 3.4 gives an empty fourth star. A
            // Max of 0 or less gives an empty text.
            for (var i = 1; i <= Max; i++)
            {
                stars.Append(Value >= i ? MobileOrderIconFont.StarFill
                    : Value >= i - 0.5 ? MobileOrderIconFont.StarHalf
                    : MobileOrderIconFont.Star);
            }

            _stars.Text = stars.ToString();
        }
    }
}
