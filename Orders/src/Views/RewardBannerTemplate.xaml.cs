/*
 * A reusable banner view that exposes an ICommand as a bindable property, so a parent page can
 * bind its redeem action into the banner's markup.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
	public partial class RewardBannerTemplate : ContentView
	{
		/// <summary>
		/// No default value is given, so the command stays null until a binding or setter supplies
		/// one.
		/// </summary>
		public static readonly BindableProperty RedeemRewardCommandProperty = BindableProperty.Create(
			nameof(RedeemRewardCommand),
			typeof(ICommand),
			typeof(RewardBannerTemplate));

		public ICommand RedeemRewardCommand
		{
			get { return (ICommand)GetValue(RedeemRewardCommandProperty); }
			set { SetValue(RedeemRewardCommandProperty, value); }
		}

		public RewardBannerTemplate()
		{
			InitializeComponent();
		}
	}
}
