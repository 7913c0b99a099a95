using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Prism.Events;
using Prism.Navigation;
using Shared;

namespace Orders.ViewModels
{
    /// <summary>
    /// Sends a message to the restaurant. The page is opened modally, so it closes once the message
    /// is sent.
    /// </summary>
    public class ContactViewModel : ViewModelBase
    {
        #region Fields

        private string _message;

        #endregion

        #region Constructors

        public ContactViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            SendCommand = new XCommand(OnSend);
        }

        #endregion

        #region Commands

        public ICommand SendCommand { get; }

        #endregion

        #region Properties

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// A guest sends the message alone; a signed-in user's guid, name, email and phone go with
        /// it.
        /// </summary>
        private async Task OnSend()
        {
            if (string.IsNullOrWhiteSpace(Message))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Please type your message", DefaultErrorOkButton);
                return;
            }

            var contactUsData = new ContactUsData
            {
                Message = Message.Trim()
            };

            var user = IsUserSigned() ? StorageServices.UserData : null;
            if (user != null)
            {
                contactUsData.UserGuid = StorageServices.UserGuid;
                contactUsData.Name = $"{user.FirstName} {user.LastName}".Trim();
                contactUsData.Email = user.Email;
                contactUsData.Phone = user.MobilePhone;
            }

            var result = await ExecuteBlocking<ContactUsData, ResultMessageData>(ContactServices.ContactUs, contactUsData);
            // A message in the reply means the server refused it; the text stays so it can be sent
            // again.
            if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
            }
            else if (result.Succeeded)
            {
                Message = string.Empty;
                await NavigationService.GoBackAsync(null, true, true);
                await DialogServices.DisplayAlertAsync(string.Empty, "Thank you, your message has been sent.", DefaultErrorOkButton);
            }
        }

        #endregion
    }
}
