/*
 * A control with two quantity steppers, labeled Left and Right, built by
 * QuantitySelector.CreateStepper and tied to LeftAmount and RightAmount. Both steppers share the
 * same add and sub commands. The true or false passed when each stepper is built tells the command
 * which half is meant. The amounts are doubles and start at 0.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// Separate quantities for the left and right halves. Each side's buttons run the add and
    /// sub commands with true for the left half and false for the right.
    /// </summary>
    public class AdvanceSplitSelector : ContentView
    {
        /// <summary>
        /// LeftAmount is a double with a default of 0; the stepper reaches it by property name.
        /// </summary>
        public static readonly BindableProperty LeftAmountProperty = BindableProperty.Create(nameof(LeftAmount),
            typeof(double), typeof(AdvanceSplitSelector), 0d);

        public double LeftAmount
        {
            get { return (double)GetValue(LeftAmountProperty); }
            set { SetValue(LeftAmountProperty, value); }
        }

        public static readonly BindableProperty RightAmountProperty = BindableProperty.Create(nameof(RightAmount),
            typeof(double), typeof(AdvanceSplitSelector), 0d);

        public double RightAmount
        {
            get { return (double)GetValue(RightAmountProperty); }
            set { SetValue(RightAmountProperty, value); }
        }

        /// <summary>
        /// One add command serves both halves, and its parameter carries the side.
        /// </summary>
        public static readonly BindableProperty AddAmountCommandProperty = BindableProperty.Create(nameof(AddAmountCommand),
            typeof(ICommand), typeof(AdvanceSplitSelector), null);

        public ICommand AddAmountCommand
        {
            get { return (ICommand)GetValue(AddAmountCommandProperty); }
            set { SetValue(AddAmountCommandProperty, value); }
        }

        public static readonly BindableProperty SubAmountCommandProperty = BindableProperty.Create(nameof(SubAmountCommand),
            typeof(ICommand), typeof(AdvanceSplitSelector), null);

        public ICommand SubAmountCommand
        {
            get { return (ICommand)GetValue(SubAmountCommandProperty); }
            set { SetValue(SubAmountCommandProperty, value); }
        }

        public AdvanceSplitSelector()
        {
            // Property names are passed rather than values, and true marks this stepper as the
            // left half.
            var left = QuantitySelector.CreateStepper(this, nameof(LeftAmount), nameof(SubAmountCommand), nameof(AddAmountCommand), true);
            // The label is inserted at index 0, so it sits before the stepper's own children.
            left.Children.Insert(0, new Label { Text = "Left", VerticalOptions = LayoutOptions.Center });

            var right = QuantitySelector.CreateStepper(this, nameof(RightAmount), nameof(SubAmountCommand), nameof(AddAmountCommand), false);
            right.Children.Insert(0, new Label { Text = "Right", VerticalOptions = LayoutOptions.Center });
            // EndAndExpand pushes the right stepper to the far edge of the row, leaving the gap
            // between the two steppers.
            right.HorizontalOptions = LayoutOptions.EndAndExpand;

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { left, right }
            };
        }
    }
}
