/*
 * Holds the extra checkout details (driver instructions, a contactless flag, a contact phone and a
 * meeting place) and works out from the stored order type, store and delivery address which of
 * them apply. Create builds the object and then calls LoadData, which restores values from
 * StorageServices.AdditionalInformation; SaveData writes them back there. Turning Contactless on
 * is refused while a cash payment is in use. Otherwise, for a delivery, it can open a dialog whose
 * choice replaces the driver instructions, and the constructor's callback runs after each accepted
 * change. IsValid checks the contact fields only when they are required.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Orders.Helpers;
using Orders.Views;
using Prism.Events;
using Shared;
using Xamarin.Forms;

namespace Orders.ViewModels
{
    public class AdditionalInformation : ViewModelBase
    {
        /// <summary>
        /// Runs after every accepted assignment to Contactless, including one that repeats the
        /// current value, because the setter ignores what SetProperty returns. It may be null.
        /// </summary>
        private Action _contactlessChanged;
        private OrderType _selectedOrderType;
        private string _driverInstructions;
        private bool _contactless;
        private string _contactPhone;
        private string _meetingPlace;
        /// <summary>
        /// Set by LoadData when a saved contactless choice is restored, so the next accepted
        /// Contactless assignment skips the options dialog. That assignment then clears the flag
        /// again.
        /// </summary>
        private bool _skipContactlessOptions;


        /// <summary>
        /// Computes the three read-only flags once, from storage as it stands at construction.
        /// Later changes to the order type, store or address are not reflected until a new instance
        /// is made.
        /// </summary>
        public AdditionalInformation(Action contactlessChanged)
        {
            _contactlessChanged = contactlessChanged;
            _selectedOrderType = StorageServices.OrderType;
            var selectedStore = StorageServices.LatestStore;
            var deliveryAddress = StorageServices.DeliveryAddress;
            // DineIn gets a hyphenated label and every other type uses its enum name, so Delivery
            // gives "Delivery".
            var orderType = _selectedOrderType == Shared.OrderType.DineIn ? "Dine-In" : _selectedOrderType.ToString();
            // Contact details are required only for a delivery to an address typed as something
            // other than Business, InternationalOffice or Undefined. Because of short-circuiting,
            // deliveryAddress is only dereferenced when the order type is Delivery.
            var requireContactInformation =
                _selectedOrderType == Shared.OrderType.Delivery
                && deliveryAddress.AddressType != AddressType.Business
                && deliveryAddress.AddressType != AddressType.InternationalOffice
                && deliveryAddress.AddressType != AddressType.Undefined;
            // && binds tighter than ||, so this reads as (Delivery and the store allows no-contact
            // delivery) or (Pickup and the store allows curbside). selectedStore is only read for
            // those two order types.
            var allowNoContact =
            _selectedOrderType == Shared.OrderType.Delivery && selectedStore.AllowNoContactDelivery
            || _selectedOrderType == Shared.OrderType.Pickup && selectedStore.AllowCurbside;
            RequireContactInformation = requireContactInformation;
            OrderType = orderType;
            AllowNoContact = allowNoContact;
        }

        public bool RequireContactInformation { get; }
        public string OrderType { get; }

        public bool AllowNoContact { get; }

        public string DriverInstructions
        {
            get => _driverInstructions;
            set => SetProperty(ref _driverInstructions, value);
        }

        public bool Contactless
        {
            get => _contactless;
            set
            {
                var paymentUsed = SessionServices.PaymentsUsed;

                // A cash payment already in the session blocks the change whatever value is being
                // set, including false.
                if (paymentUsed != null && paymentUsed.Any(x => x.Type == PaymentMethodType.CashMethod))
                {

                    DialogServices.DisplayAlertAsync(string.Empty,
                    "Contactless option not available when a cash payment has been selected",
                    DefaultErrorOkButton);
                    // The field was left unchanged, so raising the notification makes a bound
                    // toggle snap back to the stored value.
                    RaisePropertyChanged(nameof(Contactless));
                }
                else
                {
                    SetProperty(ref _contactless, value);

                    // The options dialog appears only when switching on, only for delivery, and
                    // not on the first assignment after a restored choice.
                    if (!_skipContactlessOptions && _selectedOrderType == Shared.OrderType.Delivery && value)
                    {
                        // The dialog is queued on the UI thread and not awaited, so the setter
                        // returns before the user picks anything. DriverInstructions is updated
                        // later, when a choice is made.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await SelectContactlessOption();
                        });
                    }

                    // Cleared on every accepted assignment, so the skip applies to only one
                    // change.
                    _skipContactlessOptions = false;

                    //Recalculamos los impuestos
                    _contactlessChanged?.Invoke();
                }
                
            }
        }

        public string ContactPhone
        {
            get => _contactPhone;
            set => SetProperty(ref _contactPhone, value);
        }

        public string MeetingPlace
        {
            get => _meetingPlace;
            set => SetProperty(ref _meetingPlace, value);
        }

        public bool IsValid
        {
            get
            {
                // If contact details are not required, the object is always valid, even with every
                // field empty.
                if (RequireContactInformation)
                {
                    if (string.IsNullOrEmpty(ContactPhone) || string.IsNullOrEmpty(MeetingPlace))
                    {
                        return false;
                    }
                    // A phone number must also match RegexHelper.MatchPhone. An empty meeting
                    // place has already been rejected above.
                    if (!RegexHelper.MatchPhone(ContactPhone))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        #region Métodos
        /// <summary>
        /// LoadData must run after the constructor, because it uses AllowNoContact and
        /// RequireContactInformation, which the constructor sets.
        /// </summary>
        public static AdditionalInformation Create(Action contactlessChanged = null)
        {
            var adInfo = new AdditionalInformation(contactlessChanged);
            adInfo.LoadData();
            return adInfo;
        }

        public void SaveData()
        {

            // Stores a new snapshot of all four fields, including any that do not apply to the
            // current order type. LoadData decides which of them to restore.
            StorageServices.AdditionalInformation = new AdditionalInformationData(DriverInstructions, Contactless, ContactPhone, MeetingPlace);

        }

        public void LoadData()
        {
            var savedAdditionalInformation = StorageServices.AdditionalInformation;

            //Pre datos ingresados si alguna
            if (savedAdditionalInformation != null)
            {
                // This reads the order type from storage again rather than using the one captured
                // in the constructor.
                if (StorageServices.OrderType == Shared.OrderType.Delivery)
                {
                    DriverInstructions = savedAdditionalInformation.DriverInstructions;
                }

                //Por la politica de la tienda en cuanto a los recargos sólo
                //debe entrar 1 vez cuando se le aplica el recargo a DeliveryFee
                if (AllowNoContact)
                {
                    if (savedAdditionalInformation.Contactless)
                    {
                        // Marks the restored true value so the first later toggle does not show
                        // the options dialog again.
                        _skipContactlessOptions = true;
                    }
                    // Writing the field directly bypasses the setter, so restoring skips the cash
                    // check, the dialog and the contactless callback. Only the change notification
                    // is raised.
                    _contactless = savedAdditionalInformation.Contactless;
                    RaisePropertyChanged(nameof(Contactless));
                }

                // Saved phone and meeting place are restored only when contact details are
                // required. Otherwise they stay null.
                if (RequireContactInformation)
                {
                    ContactPhone = savedAdditionalInformation.ContactPhone;
                    MeetingPlace = savedAdditionalInformation.MeetingPlace;
                }
            }
        }

        private async Task SelectContactlessOption()
        {
            var contactlessList = SessionServices.ContactlessList;
            // Nothing is shown when the session has no contactless options, and DriverInstructions
            // then stays as it is.
            if (contactlessList != null && contactlessList.Count > 0)
            {
                ContactlessNotifyDialog dialog = new ContactlessNotifyDialog();
                var comments = await dialog.Choose(contactlessList);

                // An empty result, such as a dismissed dialog, leaves the current driver
                // instructions in place.
                if (!string.IsNullOrEmpty(comments))
                {
                    DriverInstructions = comments;
                }
            }
           
        }

        #endregion
    }
}
