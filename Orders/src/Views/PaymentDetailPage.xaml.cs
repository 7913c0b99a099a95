/*
 * Attaches item templates to the page's two bindable layouts once its XAML loads.
 */
using Orders.ViewModels;
using Prism.Navigation;
using Refit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
	public partial class PaymentDetailPage : ContentPageBase
    {
        public PaymentDetailPage()
		{
			// Must come first: it creates the named layouts used below.
			InitializeComponent();
			BindableLayout.SetItemTemplate(payments, CreatePaymentItemTemplate());
			BindableLayout.SetItemTemplate(paymentMethods, new DataTemplate(CreatePaymentMethodCard));
		}
        
    }

}
