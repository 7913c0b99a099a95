/*
 * Collects a card number and PIN in a popup and checks that both are filled in. It then sends them
 * either to activate the card or to query its balance, depending on the flag given to the
 * constructor. The caller supplies a TaskCompletionSource and awaits it. OnSubmit completes it and
 * closes the popup only when the call succeeds and returns no message.
 */
using System;
using System.Windows.Input;
using Orders.Api.Data;
using Rg.Plugins.Popup.Services;
using UXDivers.Grial;
using Orders.Services;
using Shared;
using System.Threading.Tasks;

namespace Orders.ViewModels
{
    public class AddBuddyCardViewModel : ViewModelBase
    {
        #region Fields

        private string _numberCard;

        private string _pin;

        /// <summary>
        /// Only OnSubmit sets this, and only on success; nothing here completes it when the call
        /// fails or the popup is dismissed.
        /// </summary>
        private readonly System.Threading.Tasks.TaskCompletionSource<BuddyCardResult> _tsc;

        /// <summary>
        /// True sends the card to AccountServices.ActivateCard; false only asks DiscountServices
        /// for its balance.
        /// </summary>
        private readonly bool _saveCard;

        #endregion

        #region Constructors

        public AddBuddyCardViewModel(System.Threading.Tasks.TaskCompletionSource<BuddyCardResult> tsc, bool saveCard)
        {
            _tsc = tsc;
            _saveCard = saveCard;

            SubmitCommand = new XCommand(OnSubmit);
        }

        #endregion

        #region Commands

        public ICommand SubmitCommand { get; }

        #endregion

        #region Binding Properties

        public string NumberCard
        {
            get { return _numberCard; }
            set { SetProperty(ref _numberCard, value); }
        }

        public string Pin
        {
            get { return _pin; }
            set { SetProperty(ref _pin, value); }
        }

        #endregion

        #region Methods

        async Task OnSubmit()
        {
            // An empty or null number or PIN stops here with an alert, and no service call is
            // made.
            if (string.IsNullOrEmpty(NumberCard) || string.IsNullOrEmpty(Pin))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Check the Buddy card fields", DefaultErrorOkButton);
                return;
            }

            // Spaces are stripped from the number, so "1234 5678" is sent as "12345678", while the
            // PIN is sent exactly as typed.
            SaveBuddyCardData data = new SaveBuddyCardData { Number = NumberCard.Replace(" ", string.Empty), Pin = Pin, UserGuid = StorageServices.UserGuid };
            AsyncResult<ResultObjectData<CardData>> result = null;
            if (_saveCard)
            {
                result = await ExecuteBlocking(AccountServices.ActivateCard, data);
            }
            else
            {
                result = await ExecuteBlocking(DiscountServices.BuddyCardBalance, data);
            }

            // A successful response that still carries a Message is treated as a rejection and
            // shown as an error, and the popup stays open for another try.
            if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
            }
            else if (result.Succeeded)
            {
                // The popup is closed without awaiting, then the awaiting caller receives the
                // returned card data.
                PopupNavigation.Instance.PopAsync(true).Forget();

                _tsc.TrySetResult(new BuddyCardResult(true, result.Result.Data));
            }
        }

        #endregion
    }
}
