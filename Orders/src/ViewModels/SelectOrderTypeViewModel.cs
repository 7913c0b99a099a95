/*
 * Shows a popup for choosing delivery, pickup or dine-in, and returns the choice through a
 * TaskCompletionSource supplied by the caller. Which options are visible comes from the global
 * settings when the view model is built. Each command closes the popup without waiting and then
 * completes the task. Because it uses TrySetResult, only the first choice made counts.
 */
using Rg.Plugins.Popup.Services;
using Shared;
using System.Threading.Tasks;
using System.Windows.Input;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    public class SelectOrderTypeViewModel : ViewModelBase
    {
        #region Private properties
        /// <summary>
        /// Supplied by the caller; completing it resumes whoever awaits its Task with the chosen
        /// order type.
        /// </summary>
        private readonly TaskCompletionSource<OrderType> _tsc;

        private bool _displayDelivery;
        private bool _displayPickup;
        private bool _displayDineIn;
        #endregion Private properties

        #region Constructors
        /// <summary>
        /// The <see cref="SelectOrderTypeViewModel" /> instance initializer
        /// </summary>
        public SelectOrderTypeViewModel(TaskCompletionSource<OrderType> tsc)
        {
            _tsc = tsc;

            // These are read once at construction, so a settings change made while the popup is
            // open is not shown.
            DisplayDelivery = SessionServices.GlobalSettings.DisplayDelivery;
            DisplayPickup = SessionServices.GlobalSettings.DisplayPickup;
            DisplayDineIn = SessionServices.GlobalSettings.DisplayDineIn;

            DeliveryCommand = new XCommand(OnDelivery);
            PickupCommand = new XCommand(OnPickup);
            DineInCommand = new XCommand(OnDineIn);
        }
        #endregion Constructors

        #region Commands
        /// <summary>
        /// Delivery command
        /// </summary>
        public ICommand DeliveryCommand { get; }

        /// <summary>
        /// Pickup command
        /// </summary>
        public ICommand PickupCommand { get; }

        /// <summary>
        /// DineIn command
        /// </summary>
        public ICommand DineInCommand { get; }

        #endregion Commands

        #region Bindable properties
        public bool DisplayDelivery
        {
            get => _displayDelivery;
            set => SetProperty(ref _displayDelivery, value);
        }

        public bool DisplayPickup
        {
            get => _displayPickup;
            set => SetProperty(ref _displayPickup, value);
        }

        public bool DisplayDineIn
        {
            get => _displayDineIn;
            set => SetProperty(ref _displayDineIn, value);
        }
        #endregion Bindable properties

        #region Methods
        private void OnDelivery()
        {
            // The pop is not awaited, so the result is set while the popup may still be closing.
            PopupNavigation.Instance.PopAsync().Forget();

            // TrySetResult leaves an already completed task as it is, so a second tap is ignored
            // instead of throwing.
            _tsc.TrySetResult(OrderType.Delivery);
        }

        private void OnPickup()
        {
            PopupNavigation.Instance.PopAsync().Forget();

            _tsc.TrySetResult(OrderType.Pickup);
        }

        private void OnDineIn()
        {
            PopupNavigation.Instance.PopAsync().Forget();

            _tsc.TrySetResult(OrderType.DineIn);
        }
        #endregion
    }
}
