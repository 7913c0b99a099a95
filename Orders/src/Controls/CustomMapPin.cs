using System;
using Shared;
using Xamarin.Forms.Maps;

namespace Orders
{
    /// <summary>
    /// A map pin with the app's own pin style and, for store pins, the store it marks. The
    /// CustomMap raises CustomMarkerClicked when the pin gets selected (by a tap or by its move
    /// and select command) and DeselectPinEvent when another pin takes the selection.
    /// </summary>
    public class CustomMapPin : Pin
    {
        public string Name { get; set; }

        public PinType PinType { get; set; }

        public StoreItemData Store { get; set; }

        public event EventHandler CustomMarkerClicked;

        public event EventHandler DeselectPinEvent;

        internal void SendSelected()
        {
            CustomMarkerClicked?.Invoke(this, EventArgs.Empty);
        }

        internal void SendDeselected()
        {
            DeselectPinEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
