/*
 * Holds a single banner string, set by the constructor and later changed through SetProperty.
 */
using Orders.ViewModels;

namespace Orders
{
	public class VerticalBannerViewModel : ViewModelBase
	{
		string _banner;

		public VerticalBannerViewModel(string banner)
		{
			Banner = banner;
		}

		public string Banner
		{
			get => _banner;
			set => SetProperty(ref _banner, value);
		}
	}
}
