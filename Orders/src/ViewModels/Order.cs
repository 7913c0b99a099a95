/*
 * View-model types for orders shown in the UI. CurrentOrder holds the order type and location
 * being chosen and derives a label and an icon glyph from the type. PendingOrder is a read-only
 * view over an OrderTemplate that adds a progress ratio and remaining-minutes text. Both derive
 * from Order, an empty BindableBase subclass.
 */
using System;
using Prism.Mvvm;
using Shared;

namespace Orders.ViewModels
{
    public class Order : BindableBase
    {
    }

    public class CurrentOrder : Order
    {
        private OrderType _orderType;
        private string _location;

        public OrderType OrderType
        {
            get => _orderType;
            set
            {
                // SetProperty returns true only when the value actually changed, so the derived
                // label and icon are re-announced only then.
                if (SetProperty(ref _orderType, value))
                {
                    RaisePropertyChanged(nameof(OrderTypeString));
                    RaisePropertyChanged(nameof(Icon));
                }
            }
        }

        public string Location { get => _location; set => SetProperty(ref _location, value); }
        
        public string OrderTypeString
        {
            get
            {
                switch (OrderType)
                {
                    case OrderType.Delivery:
                        return "Delivery";
                    case OrderType.Pickup:
                        return "Pickup";
                    case OrderType.DineIn:
                        return "Dine In";
                    default:
                        return string.Empty;
                }
            }
        }

        public string Icon
        {
            get
            {
                // Returns an icon-font glyph per order type; any type other than the three listed
                // gets an empty string.
                switch (OrderType)
                {
                    case OrderType.Delivery:
                        return "\uE91A";
                    case OrderType.Pickup:
                        return "\uE90E";
                    case OrderType.DineIn:
                        return "\uE962";
                    default:
                        return string.Empty;
                }
            }
        }
    }

    public class PendingOrder : Order
    {
        private readonly OrderTemplate _data;

        public PendingOrder(OrderTemplate data)
        {
            _data = data;
        }

        public string Store => _data.Division;
        public string Menu => _data.OrderName;
        public string OrderType => _data.OrderType;
        public string OrderGuid => _data.OrderGuid;

        public string TypeTime => "min";
        /// <summary>
        /// The bar is shown only while minutes remain; Minutes shows the same count as text.
        /// </summary>
        public bool HasProgressBar => _data.MinutesRemaining > 0;
        public string Minutes => _data.MinutesRemaining.ToString();

        public string Status
        {
            get
            {
                // The numeric id is cast to the shared enum; only Delivery shows the address, and
                // every other type shows the Division value, the same text as Store.
                var type = (Shared.OrderType)_data.OrderTypeId;
                switch (type)
                {
                    case Shared.OrderType.Delivery:
                        return _data.Address;
                    default:
                        return _data.Division;
                }
            }
        }

        public double Progress
        {
            get
            {
                // Stays 0 when either date is missing. The total span is quote minus placed:
                // placed 12:00 and quoted 12:40 gives 40 minutes, and 10 minutes remaining gives 1
                // - 10/40 = 0.75.
                var progress = 0d;
                if (_data.QuoteDate != null && _data.PlacedDate != null)
                {
                    var totalTime = _data.QuoteDate.Value - _data.PlacedDate.Value;
                    var currentMinutes = _data.MinutesRemaining;
                    progress = 1d - currentMinutes / (totalTime.TotalMinutes);
                }

                // Clamps the result to 0..1: 50 minutes left of a 40-minute span gives -0.25,
                // which is returned as 0.
                if (progress < 0)
                    return 0;
                else if (progress > 1)
                    return 1;
                else
                    return progress;
            }
        }
    }
}
