/*
 * Backs the custom tip popup, where the user types a tip as text and picks dollars or percentage
 * from two tip filters. The constructor prefills a positive default and selects the filter that
 * matches the given type, and the option command moves the selection flag between filters. Save
 * parses the text, checks it with a pattern and against a cap for its type, and rounds it to two
 * places. It then closes the popup and returns a successful result through the task completion
 * source; otherwise it shows an alert and the popup stays open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Shared;
using Rg.Plugins.Popup.Services;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    public class CustomTipViewModel : ViewModelBase
    {
        private static readonly decimal MaximumCashTipValue = 9999.99m;
        private static readonly decimal MaximumPercentageTipValue = 100;

        private readonly TaskCompletionSource<CustomTipResult> _tsc;
        private string _value;
        private List<TipFilter> _tipOptions;
        private TipFilter _selectedOption;

        public CustomTipViewModel(TaskCompletionSource<CustomTipResult> tsc, decimal defaultValue, TipType type)
        {
            _tsc = tsc;

            // A zero or negative default leaves Value null, so the entry starts empty instead of
            // showing 0.
            if (defaultValue > 0)
            {
                Value = $"{defaultValue}";
            }

            TipOptions = new List<TipFilter>
            {
                new TipFilter("Amount ($)", TipType.Dollar),
                new TipFilter("Percentage (%)", TipType.Percentage)
            };

            // Ahead maps to the dollar filter. Any other type without a matching filter gives
            // null, which OnTipOption ignores, so nothing is selected.
            OnTipOption(type == TipType.Ahead ? TipOptions[0] : TipOptions.FirstOrDefault(x => x.Type == type));

            TipOptionCommand = new XCommand(OnTipOption);
            SaveCommand = new XCommand(OnSave);
        }

        public ICommand TipOptionCommand { get; }
        public ICommand SaveCommand { get; }

        public List<TipFilter> TipOptions
        {
            get => _tipOptions;
            set => SetProperty(ref _tipOptions, value);
        }

        public TipFilter SelectedOption
        {
            get => _selectedOption;
            set => SetProperty(ref _selectedOption, value);
        }

        public string Value 
        { 
            get => _value;
            set => SetProperty(ref _value, value);
        }

        private async void OnSave()
        {
            var option = SelectedOption;
            // The text must parse, be non-negative, match the pattern for the selected type, and
            // stay under that type's cap. For example, "150" as a percentage fails the 100 cap,
            // and "10000" in dollars fails the 9999.99 cap.
            if (decimal.TryParse(Value, out decimal number) && number >= 0 &&
                ((option.Type == TipType.Dollar && RegexHelper.MatchValidCashCustomTip(Value) && number <= MaximumCashTipValue) ||
                (option.Type == TipType.Percentage && RegexHelper.MatchValidPercentageCustomTip(Value) && number <= MaximumPercentageTipValue)))
            {
                number = System.Math.Round(number, 2);
                PopupNavigation.Instance.PopAsync(true).Forget();
                _tsc.TrySetResult(new CustomTipResult(true, number, option.Type));    
            }
            else
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Please enter a valid amount", DefaultErrorOkButton);
            }
        }

        private void OnTipOption(object param)
        {
            if (param is TipFilter option)
            {
                // Clearing the previous filter's flag keeps at most one filter marked as selected.
                if (SelectedOption != null)
                {
                    SelectedOption.IsSelected = false;
                }

                option.IsSelected = true;
                SelectedOption = option;
            }
        }
    }
}
