/*
 * Lets a user request a password reset by email. SendCommand runs OnSend, which sends Email
 * through OnboardingServices.ForgotPassword while the UI is blocked.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api;
using Orders.Api.Data;
using Shared;
using Prism.Navigation;

namespace Orders.ViewModels
{
    public class ForgotPasswordViewModel : ViewModelBase
    {
        private string _email;
        private string _backgroundImage;

        public ForgotPasswordViewModel(INavigationService navigationService) : base(navigationService)
        {
            SendCommand = new XCommand(OnSend);
        }

        public ICommand SendCommand { get; set; }
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string BackgroundImage
        {
            get => _backgroundImage;
            set => SetProperty(ref _backgroundImage, value);
        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            // The image was chosen on the splash page and kept in SessionServices.
            BackgroundImage = SessionServices.ForgotPasswordImage;
        }

        private async Task OnSend()
        {
            // An empty email does nothing: no request and no message.
            if (!string.IsNullOrEmpty(Email))
            {
                var orderItem = await ExecuteBlocking<string, ResultMessageData>(OnboardingServices.ForgotPassword, Email);
                // A successful response that still carries a message is treated as a rejection.
                // The message is shown and the page stays open for another try. A failed result
                // without a message shows nothing from here.
                if (orderItem != null && orderItem.Succeeded && orderItem.Result != null && !string.IsNullOrEmpty(orderItem.Result.Message))
                {
                    await DialogServices.DisplayAlertAsync(DefaultErrorTitle, orderItem.Result.Message, DefaultErrorOkButton);
                }
                else if (orderItem.Succeeded)
                {
                    // For a successful result the screen closes first, so the confirmation appears
                    // over the previous page.
                    await NavigationService.GoBackAsync();
                    await DialogServices.DisplayAlertAsync(string.Empty, "A reset password request has been sent to the email you provided.", DefaultErrorOkButton);
                }
            }
        }
    }
}
