/*
 * Draws a wizard's progress as a horizontal row of bars, 4 units high, one per step. The whole row
 * is rebuilt whenever Steps, SelectedStepIndex or StepColor changes.
 */
using Xamarin.Forms;

namespace Shared
{
    /// <summary>
    /// The progress bar of a wizard: Steps segments, those up to SelectedStepIndex in StepColor.
    /// </summary>
    public class Steper : ContentView
    {
        public static readonly BindableProperty StepsProperty = BindableProperty.Create(nameof(Steps),
            typeof(int), typeof(Steper), 0, propertyChanged: (b, o, n) => ((Steper)b).ShowSteps());

        public int Steps
        {
            get { return (int)GetValue(StepsProperty); }
            set { SetValue(StepsProperty, value); }
        }

        /// <summary>
        /// Two-way, so a change made on the control is written back to the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedStepIndexProperty = BindableProperty.Create(nameof(SelectedStepIndex),
            typeof(int), typeof(Steper), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Steper)b).ShowSteps());

        public int SelectedStepIndex
        {
            get { return (int)GetValue(SelectedStepIndexProperty); }
            set { SetValue(SelectedStepIndexProperty, value); }
        }

        public static readonly BindableProperty StepColorProperty = BindableProperty.Create(nameof(StepColor),
            typeof(Color), typeof(Steper), Color.Black, propertyChanged: (b, o, n) => ((Steper)b).ShowSteps());

        public Color StepColor
        {
            get { return (Color)GetValue(StepColorProperty); }
            set { SetValue(StepColorProperty, value); }
        }

        private readonly StackLayout _segments = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4 };

        /// <summary>
        /// No bars are drawn here; with the default Steps of 0 the row stays empty until a property
        /// changes.
        /// </summary>
        public Steper()
        {
            Content = _segments;
        }

        private void ShowSteps()
        {
            _segments.Children.Clear();
            // Bars with an index up to and including SelectedStepIndex take StepColor. For
            // example, Steps 4 with index 1 gives two colored bars and two gray ones. A negative
            // index colors none, an index of Steps or more colors all, and Steps of 0 or less
            // leaves the row empty.
            for (var i = 0; i < Steps; i++)
            {
                _segments.Children.Add(new BoxView
                {
                    HeightRequest = 4,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Color = i <= SelectedStepIndex ? StepColor : Color.LightGray
                });
            }
        }
    }
}
