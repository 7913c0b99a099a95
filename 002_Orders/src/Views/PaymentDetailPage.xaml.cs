using Orders.Services.Authentication;
using Orders.Services.HttpService;
using Orders.Services.Toast;
using Orders.ViewModels;
using Orders.Views.Shopping;
using Prism.Navigation;
using Refit;
using Shared.Models.Apps.Food;
using Shared.Models.Gamification.Challenge;
using Shared.Models.Shopping.Coupon;
using Shared.Models.User;
using Shared.Services.HttpClient;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Shared.Models.Common.EllipsisMenuModel;

namespace Orders.Views
{
	public partial class PaymentDetailPage : ContentPageBase
    {
        /// <summary>
        /// Code-behind for the payment detail screen; its layout comes from the paired XAML file,
        /// and this class adds no logic beyond ContentPageBase.
        /// </summary>
        public PaymentDetailPage()
		{
			// Builds the XAML-defined controls; named elements are null until this call runs.
			InitializeComponent();
		}
        
    }

}
