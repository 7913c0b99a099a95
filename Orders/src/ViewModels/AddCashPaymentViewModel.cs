/*
 * Backs a popup that collects a cash payment amount and hands it back to the caller awaiting the
 * task completion source. The amount starts at the balance due. The add command checks it against
 * that balance and against zero, and shows an alert when either check fails. On success it closes
 * the popup and completes the task with a cash payment rounded to two places.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Services;
using Shared;
using Rg.Plugins.Popup.Services;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    public class AddCashPaymentViewModel : ViewModelBase
    {
        private readonly TaskCompletionSource<ActivePaymentMethod> _tsc;
        private readonly decimal _balance;
        private decimal _amount;

        public AddCashPaymentViewModel(TaskCompletionSource<ActivePaymentMethod> tsc, decimal balance)
        {
            _tsc = tsc;
            Amount = _balance = balance;

            AddPaymentCommand = new XCommand(OnAddPayment);
        }

        public ICommand AddPaymentCommand { get; }

        public decimal Amount 
        { 
            get => _amount; 
            set => SetProperty(ref _amount, value); 
        }

        private async void OnAddPayment()
        {
            if (_balance < Amount)
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "The amount entered exceed the balance due", DefaultErrorOkButton);
            }
            else if (Amount <= 0)
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "The amount entered is not valid", DefaultErrorOkButton);
            }
            else
            {
                // Math.Round on a decimal rounds half to even by default. For example, 10.125
                // becomes 10.12 and 10.135 becomes 10.14.
                var cashPayment = ActivePaymentMethod.CreateCashPayment(Math.Round(Amount, 2));

			    PopupNavigation.Instance.PopAsync(true).Forget();
                // TrySetResult completes the caller's task only once; a later call returns false
                // and changes nothing.
                _tsc.TrySetResult(cashPayment);
            }
        }
    }
}
