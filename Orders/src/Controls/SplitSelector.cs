/*
 * Shows three transparent buttons that share SelectSplitOptionCommand, bound from this control,
 * and each carry their SplitOption as a fixed CommandParameter. A tap only runs the command; the
 * bold text follows SelectedSplitOption through its change callback. The highlight therefore moves
 * only when a bound source changes that property, not on the tap itself.
 */
using System.Windows.Input;
using Shared;
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// Left / Whole / Right choice for a half-and-half option. A tap runs SelectSplitOptionCommand
    /// with the side; the chosen side (SelectedSplitOption, set by the view model) is bold.
    /// </summary>
    public class SplitSelector : ContentView
    {
        public static readonly BindableProperty AmountProperty = BindableProperty.Create(nameof(Amount),
            typeof(double), typeof(SplitSelector), 0d);

        public double Amount
        {
            get { return (double)GetValue(AmountProperty); }
            set { SetValue(AmountProperty, value); }
        }

        /// <summary>
        /// Defaults to SplitOption.Empty, which matches no button, so all three start plain.
        /// </summary>
        public static readonly BindableProperty SelectedSplitOptionProperty = BindableProperty.Create(nameof(SelectedSplitOption),
            typeof(SplitOption), typeof(SplitSelector), SplitOption.Empty, propertyChanged: (b, o, n) => ((SplitSelector)b).ShowSelection());

        public SplitOption SelectedSplitOption
        {
            get { return (SplitOption)GetValue(SelectedSplitOptionProperty); }
            set { SetValue(SelectedSplitOptionProperty, value); }
        }

        public static readonly BindableProperty SelectSplitOptionCommandProperty = BindableProperty.Create(nameof(SelectSplitOptionCommand),
            typeof(ICommand), typeof(SplitSelector), null);

        public ICommand SelectSplitOptionCommand
        {
            get { return (ICommand)GetValue(SelectSplitOptionCommandProperty); }
            set { SetValue(SelectSplitOptionCommandProperty, value); }
        }

        private readonly Button _left;
        private readonly Button _whole;
        private readonly Button _right;

        public SplitSelector()
        {
            _left = CreateButton("Left", SplitOption.Left);
            _whole = CreateButton("Whole", SplitOption.Whole);
            _right = CreateButton("Right", SplitOption.Right);
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4,
                Children = { _left, _whole, _right }
            };
            // Called once so the initial state is drawn; later changes arrive through the property
            // callback.
            ShowSelection();
        }

        private Button CreateButton(string text, SplitOption option)
        {
            // The option is a fixed parameter, so the shared command learns which side was tapped.
            var button = new Button { Text = text, FontSize = 12, BackgroundColor = Color.Transparent, CommandParameter = option };
            button.SetBinding(Button.CommandProperty, new Binding(nameof(SelectSplitOptionCommand), source: this));
            return button;
        }

        private void ShowSelection()
        {
            // Each button is compared on its own. At most one matches, and none does for Empty.
            _left.FontAttributes = SelectedSplitOption == SplitOption.Left ? FontAttributes.Bold : FontAttributes.None;
            _whole.FontAttributes = SelectedSplitOption == SplitOption.Whole ? FontAttributes.Bold : FontAttributes.None;
            _right.FontAttributes = SelectedSplitOption == SplitOption.Right ? FontAttributes.Bold : FontAttributes.None;
        }
    }
}
