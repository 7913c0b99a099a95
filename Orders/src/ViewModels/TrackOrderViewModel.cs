/*
 * Sets up a map page that shows the store's and the user's positions, in either a navigate mode or
 * a track mode chosen by navigation parameters. Initialization does nothing unless isNavigate is
 * present. It then builds the pins, picks the title, and copies the estimated time when one is
 * flagged. It sets IsNavigate last, which also raises IsTracking.
 */
using System.Collections.ObjectModel;
using Prism.Navigation;
using Xamarin.Forms.Maps;

namespace Orders.ViewModels
{
    public class TrackOrderViewModel : ViewModelBase
    {
        private string _estimatedTime;
        private ObservableCollection<CustomMapPin> _pins;
        private bool _isNavigate;

        public TrackOrderViewModel(INavigationService navigationService)
            : base(navigationService)
        { }

        public string EstimatedTime
        {
            get => _estimatedTime;
            set => SetProperty(ref _estimatedTime, value);
        }

        public ObservableCollection<CustomMapPin> Pins
        {
            get => _pins;
            set => SetProperty(ref _pins, value);
        }

        public bool IsNavigate
        {
            get => _isNavigate;
            set
            {
                SetProperty(ref _isNavigate, value);
                RaisePropertyChanged(nameof(IsTracking));
            }
        }

        /// <summary>
        /// IsTracking is computed from IsNavigate and has no field of its own, so the IsNavigate
        /// setter raises its change.
        /// </summary>
        public bool IsTracking => !IsNavigate;

        protected override void OnInitialize(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("isNavigate", out bool isNavigate))
            {
                // The store and the user's positions come with the order.
                parameters.TryGetValue("StorePosition", out Position storePosition);
                // A missing position parameter leaves the default Position, which is latitude 0
                // and longitude 0.
                parameters.TryGetValue("UserPosition", out Position userPosition);
                Pins = new ObservableCollection<CustomMapPin>
                {
                    new CustomMapPin 
                    { 
                        Name = "Store", 
                        Address = "Store", 
                        Label = "Store", 
                        PinType = PinType.InverseStore, 
                        Position = storePosition
                    },
                    new CustomMapPin 
                    { 
                        Name = "User", 
                        Address = "User", 
                        Label = "User", 
                        PinType = PinType.DeliveryCar, 
                        Position = userPosition
                    },
                };

                // Track mode adds a third pin at the user's position, so there are 2 pins when
                // navigating and 3 when tracking.
                if (isNavigate)
                {
                    Title = "Navigate";
                }
                else
                {
                    Title = "Track Order";
                    Pins.Add(new CustomMapPin 
                    { 
                        Name = "Driver", 
                        Address = "Driver", 
                        Label = "Driver", 
                        PinType = PinType.DeliveryCar, 
                        Position = userPosition
                    });
                }

                if (parameters.TryGetValue("HasEstimatedOut", out bool hasEstimatedOut) && hasEstimatedOut)
                {
                    // The estimate is written straight into the field, bypassing the setter, so
                    // EstimatedTime is raised by hand below. Without the flag it stays null.
                    parameters.TryGetValue("EstimatedOut", out _estimatedTime);
                }

                IsNavigate = isNavigate;
                RaisePropertyChanged(nameof(EstimatedTime));
            }
        }
    }
}
