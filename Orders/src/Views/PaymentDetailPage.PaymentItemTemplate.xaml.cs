/*
 * Builds the payment row template, wiring each row's select and remove commands to the page's
 * binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
	public partial class PaymentDetailPage : ContentPageBase
	{
		private DataTemplate CreatePaymentItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var item = new PaymentDetailItemTemplate();
				// Using the page as the source makes the path resolve against the page, not
				// against the row's own item.
				item.SetBinding(PaymentDetailItemTemplate.SelectCommandProperty, new Binding("BindingContext.SelectPaymentMethodCommand", source: this));
				item.SetBinding(PaymentDetailItemTemplate.RemoveCommandProperty, new Binding("BindingContext.RemovePaymentCommand", source: this));
				return item;
			});
		}
	}
}
