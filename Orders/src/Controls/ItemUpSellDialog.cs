/*
 * Builds its content on each AskUpSell call, pushes itself onto the popup stack and returns a task
 * that completes with the user's answer. A single TaskCompletionSource carries the result: the
 * buttons complete it with true or false and then remove the page, while OnDisappearing completes
 * it with false for any other way of closing. The source completes only once, so an instance
 * answers a single question.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A popup offering an option for the item being added; it answers true only when the offer
    /// is accepted, false when declined or closed.
    /// </summary>
    public class ItemUpSellDialog : PopupPage
    {
        /// <summary>
        /// Every completion uses TrySetResult, so whichever of Close or OnDisappearing runs first
        /// sets the answer and the later call is ignored.
        /// </summary>
        private readonly TaskCompletionSource<bool> _tsc = new TaskCompletionSource<bool>();

        public ItemUpSellDialog()
        {
            SetDynamicResource(StyleProperty, "TranslucidPopupPagesStyle");
        }

        public Task<bool> AskUpSell(string itemName, string imageUrl, string optionName, decimal price)
        {
            var image = new Image { Source = imageUrl, HeightRequest = 120, Aspect = Aspect.AspectFit, IsVisible = !string.IsNullOrEmpty(imageUrl) };
            var question = new Label { Text = $"Would you like to add {optionName} to your {itemName} for ${price:F2}?" };

            var accept = new Button { Text = "YES, ADD IT" };
            accept.SetDynamicResource(VisualElement.StyleProperty, "PrimaryActionButtonStyle");
            accept.Clicked += (s, e) => Close(true);

            var decline = new Button { Text = "NO, THANKS", BackgroundColor = Color.Transparent };
            decline.Clicked += (s, e) => Close(false);

            var body = new StackLayout { Spacing = 12, Children = { image, question } };
            Content = DialogLayout.Create("Make it better", body, accept, decline);
            // Not awaited; the caller waits on the returned task instead.
            PopupNavigation.Instance.PushAsync(this);

            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // After a button's Close this changes nothing because the result is already set; any
            // other dismissal lands here and answers false.
            _tsc.TrySetResult(false);
        }

        private void Close(bool accepted)
        {
            _tsc.TrySetResult(accepted);
            PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
