/*
 * Lets the user join the news program. On initialization it loads the account and pre-fills the
 * name, phone, email and the two news choices. Join stays submittable only while all fields are
 * filled, phone and email match their patterns and at least one news channel is chosen. Joining
 * saves a profile that combines the edited fields with the account's other fields and shows any
 * message the save returns as an error. Otherwise it updates the stored user's news flags and goes
 * back with a true result flag.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Orders.Views;
using Prism.Navigation;
using Shared;
using Xamarin.CommunityToolkit.Extensions;

namespace Orders.ViewModels
{

    public class SignupRewardProgramViewModel : ViewModelBase
    {
        private string _name;
        private string _lastname;
        private string _mobilePhone;
        private string _email;
        private bool _sendSmsNews;
        private bool _sendEmailNews;
        private bool _isMyJalvetraSubscrbier;
        /// <summary>
        /// Set in OnInitializeAsync and read again by OnJoin, so Join relies on initialization
        /// having finished.
        /// </summary>
        private AccountData _account;

        public SignupRewardProgramViewModel(INavigationService navigationService) : base(navigationService)
        {
            JoinCommand = new XCommand(OnJoin);
        }

        public ICommand JoinCommand { get; }

        /// <summary>
        /// CanSubmit is computed, so every setter it depends on raises its change; without that the
        /// bound Join state would not follow edits. IsMyJalvetraSubscriber is not part of CanSubmit
        /// and raises only itself.
        /// </summary>
        public string Name { get => _name; set { SetProperty(ref _name, value); RaisePropertyChanged(nameof(CanSubmit)); } }
        public string Lastname { get => _lastname; set { SetProperty(ref _lastname, value); RaisePropertyChanged(nameof(CanSubmit)); } }
        public string MobilePhone { get => _mobilePhone; set { SetProperty(ref _mobilePhone, value); RaisePropertyChanged(nameof(CanSubmit)); } }
        public string Email { get => _email; set { SetProperty(ref _email, value); RaisePropertyChanged(nameof(CanSubmit)); } }
        public bool SendSmsNews { get => _sendSmsNews; set { SetProperty(ref _sendSmsNews, value); RaisePropertyChanged(nameof(CanSubmit)); } }
        public bool SendEmailNews { get => _sendEmailNews; set { SetProperty(ref _sendEmailNews, value); RaisePropertyChanged(nameof(CanSubmit)); } }
        public bool IsMyJalvetraSubscriber { get => _isMyJalvetraSubscrbier; set => SetProperty(ref _isMyJalvetraSubscrbier, value); }

        /// <summary>
        /// With every field valid but both news options off this gives false; turning either option
        /// on makes it true.
        /// </summary>
        public bool CanSubmit => !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Lastname) && !string.IsNullOrEmpty(MobilePhone) &&
            RegexHelper.MatchPhone2(MobilePhone) && !string.IsNullOrEmpty(Email) && RegexHelper.MatchEmail(Email) && (SendEmailNews || SendSmsNews);

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            _account = await AccountServices.GetAccountData(StorageServices.UserGuid);

            Name = _account.FirstName;
            Lastname = _account.LastName;
            MobilePhone = _account.MobilePhone;
            Email = _account.Email;

            SendSmsNews = _account.SendSmsNews;
            // The subscriber flag is true when the account already takes either kind of news. When
            // it takes neither, email news is pre-selected so the form starts submittable if the
            // other fields are valid. An account with SMS on and email off keeps email off.
            IsMyJalvetraSubscriber = (_account.SendSmsNews || _account.SendEmailNews);
            SendEmailNews = IsMyJalvetraSubscriber ? _account.SendEmailNews : true;
        }

        private async Task OnJoin()
        {
            // Nothing is sent unless the same validation the bound state uses passes.
            if (!CanSubmit)
                return;

            // The secondary phone is kept, formatted, only if it is present and matches
            // RegexHelper.MatchPhone; otherwise it is sent empty.
            var phone = (!string.IsNullOrEmpty(_account.OtherPhone) && RegexHelper.MatchPhone(_account.OtherPhone)) ?
                            PhoneParser.FormatPhone(_account.OtherPhone) : string.Empty;

            // Fields the form does not edit, such as status notifications, birthday, company and
            // Id, are carried over from the loaded account.
            var profile = new ProfileData
            {
                FirstName = Name,
                LastName = Lastname,
                MobilePhone = PhoneParser.FormatPhone2(MobilePhone),
                Email = Email,
                SendEmailNews = SendEmailNews,
                SendSmsNews = SendSmsNews,
                SendEmailStatuses = _account.SendEmailStatuses,
                SendSmsStatuses = _account.SendSmsStatuses,
                BirthDay = _account.BirthDay,
                BirthMonth = _account.BirthMonth,
                CompanyName = _account.CompanyName,
                OtherPhone = phone,
                Id = _account.Id,
            };

            var asyncResult = await ExecuteBlocking<ProfileData, ResultMessageData>(AccountServices.SaveProfile, profile);

            // I noticed that the UPDATE CUSTOMER BACKEND WEBSERVICE doesn't throw any exception if the EMAIL or PHONE IS WRONG or ALREADY EXISTS...
            //   It just throws an Error message with the status.
            if (asyncResult != null && asyncResult.Succeeded && asyncResult.Result != null && !string.IsNullOrEmpty(asyncResult.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, asyncResult.Result.Message, DefaultErrorOkButton);
            }
            else if (asyncResult.Succeeded)
            {
                // Reads the stored user data, sets its two news flags to the saved choices and
                // assigns it back through the setter.
                var userData = StorageServices.UserData;
                userData.SendEmailNews = SendEmailNews;
                userData.SendSmsNews = SendSmsNews;
                StorageServices.UserData = userData;

                // The previous page receives a true result flag under this key when navigation
                // goes back.
                var resultParam = new NavigationParameters { { "UpdateMyLaRosasProgram", true } };
                await NavigationService.GoBackAsync(resultParam, animated: true);
            }

        }
    }
}
