using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Rg.Plugins.Popup.Services;
using Shared;
using Xamarin.Essentials;

namespace Orders.ViewModels
{
    /// <summary>
    /// Popup for changing the signed-in user's password. The task is completed here, with true,
    /// once the server accepts the change.
    /// </summary>
    public class ChangePasswordViewModel : ViewModelBase
    {
        #region Fields

        private readonly TaskCompletionSource<bool> _tsc;
        private string _currentPassword;
        private string _newPassword;

        #endregion

        #region Constructors

        public ChangePasswordViewModel(TaskCompletionSource<bool> tsc)
        {
            _tsc = tsc;

            SaveCommand = new XCommand(OnSave);
        }

        #endregion

        #region Commands

        public ICommand SaveCommand { get; }

        #endregion

        #region Properties

        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }

        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        #endregion

        #region Methods

        private async Task OnSave()
        {
            var currentPassword = CurrentPassword;
            var newPassword = NewPassword;
            if (string.IsNullOrEmpty(currentPassword) || string.IsNullOrEmpty(newPassword))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Complete required fields", DefaultErrorOkButton);
                return;
            }

            // Same rule as registration.
            if (!RegexHelper.MatchRegisterPassword(newPassword))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Password needs to be minimum 7 characters long and contain both letters and number", DefaultErrorOkButton);
                return;
            }

            var changePasswordData = new ChangePasswordData
            {
                UserGuid = StorageServices.UserGuid,
                CurrentPassword = currentPassword,
                NewPassword = newPassword
            };

            var result = await ExecuteBlocking<ChangePasswordData, ResultMessageData>(AccountServices.ChangePassword, changePasswordData);
            // A message means the server refused the change (a wrong current password, for
            // example); the popup stays open.
            if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
            }
            else if (result.Succeeded)
            {
                // The silent re-login after a 401 uses the stored password, so it must be the new
                // one. A storage failure is ignored, as at login.
                try
                {
                    await SecureStorage.SetAsync(PasswordStorageKey, newPassword);
                }
                catch (System.Exception)
                {
                }

                PopupNavigation.Instance.PopAsync(true).Forget();
                _tsc.TrySetResult(true);
            }
        }

        #endregion
    }
}
