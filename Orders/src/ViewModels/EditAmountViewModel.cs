/*
 * Popup view model for editing a payment amount that reports back through a TaskCompletionSource.
 * The caller awaits the task while the user edits Value; saving checks the amount against an upper
 * limit and against zero, then closes the popup and completes the task with the rounded amount. A
 * rejected save leaves the popup open and the task pending.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Shared;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    public class EditAmountViewModel : ViewModelBase
    {
        /// <summary>
        /// Completed only on a valid save. Nothing here completes it on a failed save.
        /// </summary>
        private readonly TaskCompletionSource<EditAmountResult> _tsc;
        private readonly decimal _maxValue;
        private decimal _value;

        public EditAmountViewModel(TaskCompletionSource<EditAmountResult> tsc, decimal defaultValue, decimal balance)
        {
            _tsc = tsc;
            // The limit is the starting amount plus any positive balance. For example, default 10
            // and balance 5 give 15, while a balance of 0 or -3 gives 10.
            _maxValue = balance <= decimal.Zero
                ? defaultValue
                : defaultValue + balance;

            // Math.Round on a decimal rounds half to even by default, so 2.345 shows as 2.34.
            Value = Math.Round(defaultValue, 2);

            SaveCommand = new XCommand(OnSave);
        }

        public ICommand SaveCommand { get; }

        public decimal Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        private async void OnSave()
        {
            // The upper limit is checked before the sign, and both checks use the unrounded Value.
            // Zero passes both.
            if (_maxValue < Value)
            {
                await DialogServices.DisplayAlertAsync(string.Empty,
                    "The amount entered exceed the balance due",
                    DefaultErrorOkButton);

                return;
            }

            if (Value < decimal.Zero)
            {
                await DialogServices.DisplayAlertAsync(string.Empty,
                    "The amount entered is not valid",
                    DefaultErrorOkButton);

                return;
            }

            // The pop is started without waiting for it, and the result is set right after, so the
            // awaiting caller can resume while the popup is still closing.
            PopupNavigation.Instance.PopAsync(true).Forget();
            // TrySetResult does not throw if the task was already completed by a previous save.
            _tsc.TrySetResult(new EditAmountResult(true, Math.Round(Value,2)));
        }
    }

    public class EditAmountResult
    {
        public EditAmountResult(bool success, decimal value)
        {
            Successed = success;
            Value = value;
        }


        public bool Successed { get; set; }
        public decimal Value { get; set; }
    }
}
