/*
 * Holds the display values for an order confirmation, which OrderPlacedViewModel fills from server
 * data. The properties are plain setters without change notification, so a bound view picks up new
 * values only when a whole new instance is assigned. Image derives a picture file name from
 * Status.
 */
using System;
using Xamarin.Forms;

namespace Orders.ViewModels
{
    public class OrderStatus
    {
        public string Title { get; set; }
        public string Description { get; set; }

        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Time { get; set; }

        public bool HasOrderNumber { get; set; }
        public string OrderNumber { get; set; }

        public double Progress { get; set; }

        public decimal CashDue { get; set; }

        private string _locationName;
        public string LocationName
        {
            get => _locationName;
            set => _locationName = value;
        }

        private string _address;
        public string Address
        {
            get => _address;
            set => _address = value;
        }

        public string EstimatedDescription { get; set; }

        public Status Status { get; set; }
        public string Image
        {
            get
            {
                // Placed, Closed and Completed share the placed picture, and any status not listed
                // also falls back to it. The pickup-ready and delivery-ready statuses share one
                // picture.
                switch (Status) 
                {
                    case Status.Placed:
                    case Status.Closed:
                    case Status.Completed:
                        return "order_placed.png";
                    case Status.Preparing:
                        return "order_preparing.png";
                    case Status.PickupReady:
                    case Status.DeliveryReady:
                        return "order_ready.png";
                    case Status.OnYourWay:
                        return "order_onway.png";
                    case Status.Delivered:
                        return "order_delivered.png";
                    default:
                        return "order_placed.png";
                }
            }
        }

        public bool HasEstimatedOut { get; set; }
        public string EstimatedOut { get; set; }
    }
}
