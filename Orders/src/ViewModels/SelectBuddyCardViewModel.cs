/*
 * Shows the user's buddy cards in a popup and hands the accepted card back to the caller awaiting
 * the TaskCompletionSource passed in at construction. Adding a card and reloading the list both
 * lower UsesRemaining by the number of times that card's number already appears in the cart, so
 * the counts cover only uses not yet taken there. Selecting a listed card checks remaining uses
 * and expiry before the popup closes and the task completes with a success result. Removing a card
 * calls the account service and then reloads the list through Refresh.
 */
namespace Orders.ViewModels
{
    using Orders.Api.Data;
    using Orders.Views;
    using Shared;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using UXDivers.Grial;
    using Rg.Plugins.Popup.Services;

    /// <summary>
    /// Popup for choosing a buddy card. The choice is delivered through the TaskCompletionSource
    /// and the popup closes when a card is accepted.
    /// </summary>
    public class SelectBuddyCardViewModel : ViewModelBase
    {
        /// <summary>
        /// Owned by the caller. It is completed only when a card is accepted, and only the first
        /// completion takes effect.
        /// </summary>
        private readonly TaskCompletionSource<BuddyCardResult> _tsc;

        private System.Collections.Generic.List<Shared.CardData> _cards;

        public SelectBuddyCardViewModel(
            TaskCompletionSource<BuddyCardResult> tsc,
            System.Collections.Generic.List<CardData> cards)
        {
            _tsc = tsc;
            Cards = cards;
            AddCardCommand = new XCommand(OnAddCard);
            SelectCardCommand = new XCommand(OnSelectCard);
            RemoveCardCommand = new XCommand(OnRemoveCard);
            RefreshCommand = new XCommand(OnRefresh);
        }

        public ICommand AddCardCommand { get; }


        public ICommand SelectCardCommand { get; }

        public ICommand RemoveCardCommand { get; }

        public ICommand RefreshCommand { get; }

        /// <summary>
        /// Refresh replaces this list as a whole, and SetProperty then notifies the binding. A List
        /// raises no change events for its own items.
        /// </summary>
        public System.Collections.Generic.List<Shared.CardData> Cards
        {
            get => _cards;
            set => SetProperty(ref _cards, value);
        }

        private async Task OnAddCard()
        {
            var addCardDialog = new AddBuddyCardDialog();
            var addCardResult = await addCardDialog.Validate(saveCard: true);
            if (addCardResult.Success)
            {
                var cardsInCart = StorageServices.Cart.GetBuddyCardsInCart();
                if (cardsInCart.Any(x => x.Number == addCardResult.Card.Number))
                {
                    // Uses already taken by this card in the cart are subtracted, e.g. 3 remaining
                    // minus 1 in the cart leaves 2.
                    addCardResult.Card.UsesRemaining -= cardsInCart.Count(x => x.Number == addCardResult.Card.Number);
                }
                // Checked after the in-cart deduction, so a card with 1 remaining and 1 already in
                // the cart reaches 0 and is rejected.
                if (addCardResult.Card.UsesRemaining == 0)
                {
                    await DialogServices.DisplayAlertAsync(
                    string.Empty,
                    "Sorry, the selected Buddy Card doesn’t have enough uses left.  Please try again.",
                    DefaultErrorOkButton);
                    return;
                }

                // The pop is not awaited. TrySetResult ignores any later completion.
                PopupNavigation.Instance.PopAsync().Forget();
                // Passes on the dialog's own result object, whose Success is already true on this
                // path.
                _tsc.TrySetResult(addCardResult);
            }
        }

        private async Task OnSelectCard(object param)
        {
            if (param is CardData cardData)
            {
                // Rejects zero and below before expiry is checked, so a used-up card gets the uses
                // message even if it has also expired.
                if (cardData.UsesRemaining <= 0)
                {
                    await DialogServices.DisplayAlertAsync(
                        string.Empty,
                        "Sorry, the selected Buddy Card doesn’t have enough uses left.  Please try again.",
                        DefaultErrorOkButton);
                    return;
                }

                // The comparison is with today's date, so a card that expires today is still
                // accepted.
                if (cardData.HasExpirationDate && cardData.DateExpires < System.DateTime.Now.Date)
                {
                    await DialogServices.DisplayAlertAsync(
                        string.Empty,
                        "This card is no longer valid.",
                        DefaultErrorOkButton);
                    return;
                }

                PopupNavigation.Instance.PopAsync().Forget();
                // A new result is built with Success true, because a listed card arrives without a
                // result object of its own.
                _tsc.TrySetResult(new BuddyCardResult(true, cardData));
            }
        }

        private async Task OnRemoveCard(object param)
        {
            if (param is CardData cardData)
            {
                // Passes the stored user Guid and the card's Id through ExecuteBlocking, which
                // returns the service's response for the success check.
                var response = await ExecuteBlocking<string, int, ResultMessageData>(
                    AccountServices.RemoveCard,
                    StorageServices.UserGuid,
                    cardData.Id);

                if (response.Succeeded)
                {
                    // The list is reloaded only when the removal succeeded.
                    await OnRefresh();
                }
            }
        }

        private async Task OnRefresh()
        {
            await ExecuteBlocking(Refresh, showGeneralError: false);
            // Stops the pull-to-refresh indicator once loading ends.
            IsRefreshing = false;

        }
        private async Task Refresh()
        {
            var cards = await AccountServices.GetCards(StorageServices.UserGuid);
            var cardsInCart = StorageServices.Cart.GetBuddyCardsInCart();
            // Adjusts the fetched cards before they are assigned, so the view only ever receives
            // the reduced counts.
            foreach(var card in cards)
            {
                // Applies the same in-cart deduction as adding a card.
                if (cardsInCart.Any(x => x.Number == card.Number))
                {
                    // For example, 5 remaining with the number twice in the cart shows 3.
                    card.UsesRemaining -= cardsInCart.Count(x => x.Number == card.Number);
                }
            }

            Cards = cards;
        }
    }
}
