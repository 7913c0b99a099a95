/*
 * Immutable description of one selectable payment option: title, icon, payment type and two ids.
 * Only Column and Row can change after construction, and they are plain auto-properties that raise
 * no change notification.
 */
using Prism.Commands;
using Prism.Mvvm;
using Shared;

namespace Orders.ViewModels
{
    public class PaymentOption : BindableBase
    {
        public PaymentOption(string title, string icon, PaymentMethodType paymentType, int processorTypeId, int typeId)
        {
            Title = title;
            Icon = icon;
            PaymentType = paymentType;
            ProcessorTypeId = processorTypeId;
            TypeId = typeId;
        }

        public PaymentMethodType PaymentType { get; }

        public string Title { get; }
        public string Icon { get; }

        public int ProcessorTypeId { get; }
        public int TypeId { get; }

        public int Column { get; set; }

        public int Row { get; set; }
    }
}
