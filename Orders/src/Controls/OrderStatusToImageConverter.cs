/*
 * Maps a progress status to one of five bundled image files, grouping statuses much like
 * OrderProgressSteper: Away has its own picture, Ready and ReadyDineIn share one, and Delivered
 * and Closed share one.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// Turns an order's progress status (an OrderProgressStatus or its number) into the status
    /// picture, the same pictures the placed-order page uses.
    /// </summary>
    public class OrderStatusToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An int is cast without a range check, so an unknown number, like null or any other
            // input type, gets order_placed.png.
            var status = value is int number ? (OrderProgressStatus)number
                : value is OrderProgressStatus progressStatus ? progressStatus
                : OrderProgressStatus.Unknown;

            switch (status)
            {
                case OrderProgressStatus.InProgress:
                    return ImageSource.FromFile("order_preparing.png");
                case OrderProgressStatus.Away:
                    return ImageSource.FromFile("order_onway.png");
                case OrderProgressStatus.Ready:
                case OrderProgressStatus.ReadyDineIn:
                    return ImageSource.FromFile("order_ready.png");
                case OrderProgressStatus.Delivered:
                case OrderProgressStatus.Closed:
                    return ImageSource.FromFile("order_delivered.png");
                default:
                    return ImageSource.FromFile("order_placed.png");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
