/*
 * Signs a user in with a username and password. On success it stores the session token, ids and
 * profile in StorageServices and saves the credentials in SecureStorage. The flags read in
 * OnInitialize decide where a successful login goes: back to the menu, back to the personal page
 * with a Logged flag, or to a fresh logged-in welcome stack. Sign-up and forgot-password open as
 * modal pages.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api;
using Orders.Api.Data;
using Orders.Helpers;
using Orders.Services;
using Orders.Services.Events;
using Shared;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;

namespace Orders.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Both flags come from navigation parameters and stay false when the key is absent. If
        /// both are true, the menu path wins.
        /// </summary>
        private bool _loginFromMenu;
        private bool _loginFromPersonal;
        private string _username;
        private string _password;
        private string _backgroundImage;

        public LoginViewModel(INavigationService navigationService,
            IEventAggregator eventAggregator) : base(navigationService, eventAggregator, pageMessage: PageMessage.Login)
        {
            LoginCommand = new XCommand(OnLogin);
            SignUpCommand = new XCommand(OnSignUp);
            ForgotPasswordCommand = new XCommand(OnForgotPassword);
        }

        public ICommand LoginCommand { get; }
        public ICommand SignUpCommand { get; }
        public ICommand ForgotPasswordCommand { get; }

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value, UsernameStorageKey);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value, PasswordStorageKey);
        }

        public string BackgroundImage
        {
            get => _backgroundImage;
            set => SetProperty(ref _backgroundImage, value);
        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            BackgroundImage = SessionServices.LoginImage;
            parameters.TryGetValue("LoginFromMenu", out _loginFromMenu);
            parameters.TryGetValue("LoginFromPersonal", out _loginFromPersonal);
        }

        private async Task OnLogin()
        {
            // Copying the values keeps the request and the saved credentials the same even if the
            // bound fields change during the awaits.
            var pass = Password;
            var username = Username;
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(pass))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Complete required fields", DefaultErrorOkButton);
                return;
            }

            var login = await ExecuteBlocking<string, string, ResultObjectData<LoginData>>(OnboardingServices.Login, username, pass);
            // A successful call that returns a message means the server refused the login. The
            // message is shown and nothing is stored.
            if (login != null && login.Succeeded && login.Result != null && !string.IsNullOrEmpty(login.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, login.Result.Message, DefaultErrorOkButton);
                return;
            }

            if (login.Succeeded)
            {
                var loginResult = login.Result.Data;

                try
                {
                    // These keys are the same ones the Username and Password setters pass. A
                    // storage failure is ignored, so login still succeeds without saved
                    // credentials.
                    await SecureStorage.SetAsync(UsernameStorageKey, username);
                    await SecureStorage.SetAsync(PasswordStorageKey, pass);
                }
                catch (System.Exception)
                {
                }

                StorageServices.UserToken = loginResult.Token;
                StorageServices.UserGuid = loginResult.Guid;
                StorageServices.UserId = loginResult.Id;
                StorageServices.UserData = new UserData()
                {
                    Email = loginResult.Email,
                    MobilePhone = loginResult.MobilePhone,
                    FirstName = loginResult.FirstName,
                    LastName = loginResult.LastName,
                    UserName = loginResult.Username,
                    OtherPhone = loginResult.OtherPhone,
                    SendEmailNews = loginResult.SendEmailNews,
                    SendSmsNews = loginResult.SendSmsNews,
                };

                // A first login defaults the order type to pickup; an existing choice is kept.
                if (StorageServices.OrderType == OrderType.Unspecified)
                {
                    StorageServices.OrderType = OrderType.Pickup;
                }

                // Published after storage is updated, so subscribers read the new user.
                EventAggregator.GetEvent<UpdateUserConfigurationEvent>().Publish();

                if (_loginFromMenu)
                {
                    // Returning to an existing page means it has to reload favorites for the user
                    // who just signed in.
                    SessionServices.RefreshFavoriteItems = true;
                    await NavigationService.GoBackAsync();
                }
                else if (_loginFromPersonal)
                {
                    SessionServices.RefreshFavoriteItems = true;
                    var parameters = new NavigationParameters
                    {
                        { "Logged", true }
                    };
                    await NavigationService.GoBackAsync(parameters);
                }
                else
                {
                    // The leading slash makes Prism replace the navigation stack, so the login
                    // page is not left behind.
                    await NavigationService.NavigateAsync($"/NavigationPage/{nameof(WelcomeLoggedViewModel)}");
                }
            }
        }

        private async Task OnSignUp()
        {
            await NavigationService.NavigateAsync($"{nameof(RegisterViewModel)}", useModalNavigation: true);
        }

        private async Task ShowError(string message)
        {
            await DialogServices.DisplayAlertAsync(string.Empty, message, DefaultErrorOkButton);
        }

        private async Task OnForgotPassword()
        {
            await NavigationService.NavigateAsync($"{nameof(ForgotPasswordViewModel)}", useModalNavigation: true);
        }
    }
}
