/*
 * Switches the tablet store menu into and out of a search mode by sliding the list and fading the
 * header elements. The deactivation handler is attached in OnAppearing and detached in
 * OnDisappearing, so it only runs while the page is shown. Both transitions set WillFocus to true
 * on iOS only for the length of the animation, then clear it.
 */
using System;
using System.Threading.Tasks;
using Prism.Events;
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class StoreMenuPageTablet : ContentPageBase
    {
        public StoreMenuPageTablet(
            IEventAggregator eventAggregator
        )
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so it does not pop this page.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            secondSearch.Desactived += Search_WillDesactivate;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            secondSearch.Desactived -= Search_WillDesactivate;
        }

        async void Search_WillDesactivate(object sender, System.EventArgs e)
        {
            // The delay starts before the fade, so the two 150 ms waits overlap instead of adding
            // up.
            var animDelay = Task.Delay(150);
            secondSearch.IsVisible = false;
            secondSearch.WillFocus = Device.RuntimePlatform == Device.iOS;
            await listItems.FadeTo(0, 150);
            await animDelay;
            await Task.WhenAll(
                list.TranslateTo(0, 0, 150),
                categoriesContainer.FadeTo(1, 150),
                nameContainer.FadeTo(1, 150),
                messages.FadeTo(1, 150)
            );
            secondSearch.WillFocus = false;
            listContainer.IsVisible = false;
            searchGesture.InputTransparent = false;
            listItems.ScrollToTopCommand?.Execute(null);
        }

        async void Search_Tapped(object sender, System.EventArgs e)
        {
            // Moves the list up by the total height of the content above it, e.g. 40 + 200 + 20
            // gives -260.
            double offsetScroll = -(messages.Height + carousel.Height + indicatorView.Height);
            list.ScrollTo(0, -1, ScrollToPosition.Start, false);
            secondSearch.WillFocus = Device.RuntimePlatform == Device.iOS;
            var animDelay = Task.Delay(150);
            listContainer.IsVisible = true;
            await Task.WhenAll(
                list.TranslateTo(0, offsetScroll, 150),
                categoriesContainer.FadeTo(0, 150),
                nameContainer.FadeTo(0, 150),
                messages.FadeTo(0, 150),
                animDelay
            );
            await listItems.FadeTo(1, 150);
            await animDelay;
            secondSearch.IsVisible = true;
            secondSearch.IsSearchFocused = true;
            // Lets taps pass through the gesture layer while searching; the deactivation handler
            // turns this back off.
            searchGesture.InputTransparent = true;
            secondSearch.WillFocus = false;
        }
    }
}
