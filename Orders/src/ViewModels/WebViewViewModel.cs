/*
 * Shows a web page whose address and title arrive as navigation parameters, and pads the bottom by
 * the keyboard's height so the soft keyboard does not cover the content.
 */
using Orders.Services;
using Prism.Navigation;
using Xamarin.Forms;

namespace Orders.ViewModels
{
    public class WebViewViewModel : ViewModelBase
    {
        private string _source;
        private Thickness _keyboardMargin;

        public WebViewViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Subscribed for the lifetime of the view model; Destroy removes this handler.
            DependencyService.Get<IKeyboardServices>().KeyboardHeightChanged += KeyboardHeightChanged;
        }

        public string Source
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }

        public Thickness KeyboardMargin
        {
            get => _keyboardMargin;
            set => SetProperty(ref _keyboardMargin, value);
        }

        /// <summary>
        /// Missing parameters leave Source and Title null.
        /// </summary>
        protected override void OnInitialize(INavigationParameters parameters)
        {
            parameters.TryGetValue<string>("Source", out var source);
            parameters.TryGetValue<string>("Title", out var title);
            Source = source;
            Title = title;
        }

        private void KeyboardHeightChanged(object sender, double height)
        {
            //Used to force the content to rise and don't get blocked by the keyboard
            KeyboardMargin = new Thickness(0, 0, 0, height);
        }

        public override void Destroy()
        {
            // Unsubscribes, so the keyboard service stops calling into this view model after the
            // page is gone.
            DependencyService.Get<IKeyboardServices>().KeyboardHeightChanged -= KeyboardHeightChanged;
        }
    }
}
