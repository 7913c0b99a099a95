/*
 * Mirrors a bound collection of CustomMapPin objects into the map's own Pins and keeps track of
 * one selected pin. UpdatePins is the only rebuild path. It runs on a new BindablePins value, on
 * each CollectionChanged of an observable source, and on each IsShowingStores change, and it ends
 * in Center. Center also runs on a new UserLocation. It frames the shown pins or the user, gated
 * by CenterMap and the one-shot _skipNextCenter flag. Marker taps and MoveAndSelectPin both change
 * the selection through SelectPin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Shared;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Orders
{
    /// <summary>
    /// A map fed from the view model: BindablePins (CustomMapPin items) become the map's Pins,
    /// store pins only while IsShowingStores. With CenterMap the map shows all its pins after
    /// each change (or the user location when there are none), unless SkipNextCenter was just
    /// turned on, which skips one centering (a move to a pin spends it too). The map hands the
    /// view model MoveAndSelectPinCommand (OneWayToSource): given a CustomMapPin, or the
    /// StoreItemData of one of the pins, it moves to that pin and selects it.
    /// </summary>
    public class CustomMap : Xamarin.Forms.Maps.Map
    {
        /// <summary>
        /// This radius sets the zoom around a single pin or the user, and it is also the smallest
        /// span Center allows.
        /// </summary>
        private const double PinRadiusKm = 1;

        public static readonly BindableProperty BindablePinsProperty = BindableProperty.Create(nameof(BindablePins),
            typeof(IEnumerable), typeof(CustomMap), null, propertyChanged: OnBindablePinsChanged);

        public IEnumerable BindablePins
        {
            get { return (IEnumerable)GetValue(BindablePinsProperty); }
            set { SetValue(BindablePinsProperty, value); }
        }

        public static readonly BindableProperty IsShowingStoresProperty = BindableProperty.Create(nameof(IsShowingStores),
            typeof(bool), typeof(CustomMap), true, propertyChanged: (b, o, n) => ((CustomMap)b).UpdatePins());

        public bool IsShowingStores
        {
            get { return (bool)GetValue(IsShowingStoresProperty); }
            set { SetValue(IsShowingStoresProperty, value); }
        }

        public static readonly BindableProperty CenterMapProperty = BindableProperty.Create(nameof(CenterMap),
            typeof(bool), typeof(CustomMap), false);

        public bool CenterMap
        {
            get { return (bool)GetValue(CenterMapProperty); }
            set { SetValue(CenterMapProperty, value); }
        }

        public static readonly BindableProperty SkipNextCenterProperty = BindableProperty.Create(nameof(SkipNextCenter),
            typeof(bool), typeof(CustomMap), false, propertyChanged: OnSkipNextCenterChanged);

        public bool SkipNextCenter
        {
            get { return (bool)GetValue(SkipNextCenterProperty); }
            set { SetValue(SkipNextCenterProperty, value); }
        }

        public static readonly BindableProperty UserLocationProperty = BindableProperty.Create(nameof(UserLocation),
            typeof(Xamarin.Essentials.Location), typeof(CustomMap), null, propertyChanged: (b, o, n) => ((CustomMap)b).Center());

        public Xamarin.Essentials.Location UserLocation
        {
            get { return (Xamarin.Essentials.Location)GetValue(UserLocationProperty); }
            set { SetValue(UserLocationProperty, value); }
        }

        public static readonly BindableProperty MoveAndSelectPinCommandProperty = BindableProperty.Create(nameof(MoveAndSelectPinCommand),
            typeof(ICommand), typeof(CustomMap), null, BindingMode.OneWayToSource);

        public ICommand MoveAndSelectPinCommand
        {
            get { return (ICommand)GetValue(MoveAndSelectPinCommandProperty); }
            set { SetValue(MoveAndSelectPinCommandProperty, value); }
        }

        /// <summary>
        /// UpdatePins clears this when the pin is no longer among the shown Pins.
        /// </summary>
        public CustomMapPin SelectedPin { get; private set; }

        /// <summary>
        /// OnSkipNextCenterChanged copies only changes of the property, and Center sets this field
        /// back to false without touching the property. To arm another skip, the view model
        /// therefore has to set SkipNextCenter to false and then to true again.
        /// </summary>
        private bool _skipNextCenter;

        public CustomMap()
        {
            // The command is set in the constructor, so the OneWayToSource binding hands it to the
            // view model once the binding is applied.
            MoveAndSelectPinCommand = new Command(MoveAndSelectPin);
        }

        /// <summary>
        /// Selects one of the map's pins: the pin selected before gets DeselectPinEvent, then the
        /// new one CustomMarkerClicked.
        /// </summary>
        public void SelectPin(CustomMapPin pin)
        {
            var previous = SelectedPin;
            SelectedPin = pin;
            // Selecting the same pin again sends no deselect, but SendSelected still fires.
            if (previous != null && previous != pin)
            {
                previous.SendDeselected();
            }

            pin?.SendSelected();
        }

        private void MoveAndSelectPin(object parameter)
        {
            // Items that are not CustomMapPin are ignored, and a null source gives an empty list.
            var pins = BindablePins?.OfType<CustomMapPin>().ToList() ?? new List<CustomMapPin>();
            var pin = parameter as CustomMapPin;
            if (parameter is StoreItemData store)
            {
                // A pin whose Store is the same object is tried first. After that, a match on
                // LocationGuid also finds the pin for a different StoreItemData instance of the
                // same location.
                pin = pins.FirstOrDefault(x => x.Store == store)
                    ?? pins.FirstOrDefault(x => x.Store != null && x.Store.LocationGuid == store.LocationGuid);
            }

            if (pin == null)
            {
                return;
            }

            // The move is what SkipNextCenter protects, so the skip is spent here.
            _skipNextCenter = false;
            MoveToRegion(MapSpan.FromCenterAndRadius(pin.Position, Distance.FromKilometers(PinRadiusKm)));
            SelectPin(pin);
        }

        private static void OnBindablePinsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var map = (CustomMap)bindable;
            // The handler is removed from the old collection so that it no longer rebuilds this
            // map.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= map.OnPinsCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += map.OnPinsCollectionChanged;
            }

            map.UpdatePins();
        }

        private void OnPinsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdatePins();
        }

        private static void OnSkipNextCenterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CustomMap)bindable)._skipNextCenter = (bool)newValue;
        }

        private void UpdatePins()
        {
            // Handlers are removed before Clear, so after the rebuild each shown pin holds one
            // subscription, even when the same pin is added back.
            foreach (var pin in Pins)
            {
                pin.MarkerClicked -= OnMarkerClicked;
            }

            Pins.Clear();
            foreach (var pin in BindablePins?.OfType<CustomMapPin>() ?? Enumerable.Empty<CustomMapPin>())
            {
                // Pins without a Store are always shown; store pins are shown only while
                // IsShowingStores.
                if (pin.Store == null || IsShowingStores)
                {
                    pin.MarkerClicked += OnMarkerClicked;
                    Pins.Add(pin);
                }
            }

            // A selected pin that is no longer shown is dropped without a DeselectPinEvent.
            if (SelectedPin != null && !Pins.Contains(SelectedPin))
            {
                SelectedPin = null;
            }

            Center();
        }

        private void OnMarkerClicked(object sender, PinClickedEventArgs e)
        {
            SelectPin((CustomMapPin)sender);
        }

        private void Center()
        {
            if (!CenterMap)
            {
                return;
            }

            // The first Center call after arming spends the skip, whether it comes from a pin
            // rebuild or from a new UserLocation.
            if (_skipNextCenter)
            {
                _skipNextCenter = false;
                return;
            }

            if (Pins.Count > 0)
            {
                // The pins' bounding box gives the center and the span, with 20% extra. Pins at
                // latitudes 10 and 12 give a center of 11 and a span of 2.4 degrees. A span
                // smaller than the 1 km radius is widened to it.
                var minLatitude = Pins.Min(x => x.Position.Latitude);
                var maxLatitude = Pins.Max(x => x.Position.Latitude);
                var minLongitude = Pins.Min(x => x.Position.Longitude);
                var maxLongitude = Pins.Max(x => x.Position.Longitude);
                var center = new Position((minLatitude + maxLatitude) / 2, (minLongitude + maxLongitude) / 2);
                var minimum = MapSpan.FromCenterAndRadius(center, Distance.FromKilometers(PinRadiusKm));
                MoveToRegion(new MapSpan(center,
                    Math.Max(minimum.LatitudeDegrees, (maxLatitude - minLatitude) * 1.2),
                    Math.Max(minimum.LongitudeDegrees, (maxLongitude - minLongitude) * 1.2)));
            }
            else if (UserLocation != null && IsShowingUser)
            {
                MoveToRegion(MapSpan.FromCenterAndRadius(new Position(UserLocation.Latitude, UserLocation.Longitude),
                    Distance.FromKilometers(PinRadiusKm)));
            }
        }
    }
}
