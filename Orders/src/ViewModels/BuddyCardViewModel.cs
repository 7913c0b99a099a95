/*
 * Shows the signed-in user's saved cards and lets the user add, remove or refresh them, or display
 * one as a QR code. Adding and removing both end in OnRefresh, which reloads the whole list from
 * AccountServices by the stored user GUID and then clears IsRefreshing. Adding opens
 * AddBuddyCardDialog and reloads only when the dialog reports success. The QR image comes from a
 * platform service resolved through DependencyService.
 */
using Orders.Api.Data;
using Orders.Services;
using Orders.Views;
using Prism.Navigation;
using Shared;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Orders.ViewModels
{
    public class BuddyCardViewModel : ViewModelBase
    {
        #region Fields

        private readonly IQRServices _qrServices;
        private List<CardData> _buddyCards;

        #endregion

        #region Constructors

        public BuddyCardViewModel(INavigationService navigationService)
            : base(navigationService, null, false, false)
        {
            // This can be null on a platform with no registered implementation, and OnSelectCard
            // then does nothing.
            _qrServices = Xamarin.Forms.DependencyService.Get<IQRServices>();

            AddBuddyCardCommand = new XCommand(OnAddBuddyCard);
            RefreshCommand = new XCommand(OnRefresh);
            RemoveCardCommand = new XCommand(OnRemoveCard);
            SelectCardCommand = new XCommand(OnSelectCard);
        }

        #endregion 

        #region Commands

        public ICommand AddBuddyCardCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand RemoveCardCommand { get; }
        public ICommand SelectCardCommand { get; }

        #endregion

        #region Binding Properties

        public List<CardData> BuddyCards
        {
            get { return _buddyCards; }
            set { SetProperty(ref _buddyCards, value); }
        }
        #endregion

        #region Methods

        protected override Task OnInitializeAsync(INavigationParameters parameters)
        {
            // The first load calls Refresh directly, without the ExecuteBlocking wrapper that
            // pull-to-refresh uses.
            return Refresh();
        }

        async Task OnRefresh()
        {
            // IsRefreshing is cleared after the reload so the bound refresh indicator stops.
            await ExecuteBlocking(Refresh, null, null, null, false);
            IsRefreshing = false;
        }

        async Task Refresh()
        {
            BuddyCards = await AccountServices.GetCards(StorageServices.UserGuid);
        }

        async Task OnAddBuddyCard()
        {
            // The list is reloaded only when the dialog reports success; a cancelled or failed
            // dialog leaves it as it is.
            var popupResult = await new AddBuddyCardDialog().Validate(true);
            if (popupResult.Success)
            {
                await OnRefresh();
            }
        }

        async Task OnRemoveCard(object param)
        {
            CardData cardData = param as CardData;

            if (cardData != null)
            {
                // The card is removed by its Id for the current user, and the list is reloaded
                // only if the call succeeds.
                var result = await ExecuteBlocking(AccountServices.RemoveCard, StorageServices.UserGuid, cardData.Id);

                if (result.Succeeded)
                {
                    await OnRefresh();
                }
            }
        }

        void OnSelectCard(object param)
        {
            CardData cardData = param as CardData;

            if (cardData != null && _qrServices != null)
            {
                // The QR payload is the card number and the PIN joined by a separator character; a
                // null PIN becomes an empty string.
                var cardCode = $"{cardData.Number}ˆ{cardData.Pin ?? string.Empty}";
                // The payload is rendered as a 600 by 600 image and encoded to PNG bytes.
                var img = _qrServices.GenerateQR(cardCode, 600, 600).EncodeToPng();
                // The PNG bytes are wrapped in a stream that the image source's factory returns.
                var stream = new System.IO.MemoryStream(img);

                QrViewerDialog.Show(Xamarin.Forms.ImageSource.FromStream(() => stream));
            }
        }

        #endregion
    }
}
