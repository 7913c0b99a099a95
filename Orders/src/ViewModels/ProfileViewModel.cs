/*
 * Backs the profile editing page: it loads the signed-in account into bound fields, lets the user
 * edit names, phones, notification choices and a birthday month and day, and saves or deletes the
 * profile through AccountServices. OnInitializeAsync fills the fields from the account and from
 * SessionServices.GlobalSettings. OnSaveProfile rebuilds a ProfileData from the same fields plus
 * the _id kept from loading. The birthday pickers are linked: choosing a month rebuilds Days for
 * that month and tries to keep the chosen day. A successful save sets _mustRefresh before
 * navigating back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Prism.Events;
using Prism.Navigation;
using Shared;

namespace Orders.ViewModels
{
    public class ProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// Only used as the year for DateTime.DaysInMonth; being a leap year makes February list 29
        /// days, so a 29 February birthday can be picked.
        /// </summary>
        private const int _leapYear = 2020;
        /// <summary>
        /// Both are copied from the loaded account; _id identifies the profile in the save request.
        /// </summary>
        private string _guid;
        private int _id;

        public ProfileViewModel(INavigationService navigationService) : base(
            navigationService)
        {
            Months = new List<string>
                { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"};
            // Starts with December's 31 days so every possible day is listed before a month is
            // chosen; both pickers are then set to -1, meaning nothing selected.
            UpdateDays(12);
            SelectedMonthIndex = -1;
            SelectedDayIndex = -1;

            ChangePasswordCommand = new XCommand(OnChangePassword);
            SaveProfileCommand = new XCommand(OnSaveProfile);
            DeleteProfileCommand = new XCommand(OnDeleteProfile);
        }

        #region Bindings

        private string _name;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private string _lastname;

        public string Lastname
        {
            get => _lastname;
            set => SetProperty(ref _lastname, value);
        }

        private string _company;

        public string Company
        {
            get => _company;
            set => SetProperty(ref _company, value);
        }

        private string _phoneAreaCode;

        public string PhoneAreaCode
        {
            get => _phoneAreaCode;
            set => SetProperty(ref _phoneAreaCode, value);
        }

        private string _phone;

        public string Phone
        {
            get => _phone;

            set => SetProperty(ref _phone, value);
        }

        private string _mobileAreaCode;

        public string MobileAreaCode
        {
            get => _mobileAreaCode;
            set => SetProperty(ref _mobileAreaCode, value);
        }

        private string _mobilePhone;

        public string MobilePhone
        {
            get => _mobilePhone;
            set => SetProperty(ref _mobilePhone, value);
        }

        private string _email;

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private bool _enableSmsNotifications;

        public bool EnableSmsNotifications
        {
            get => _enableSmsNotifications;
            set => SetProperty(ref _enableSmsNotifications, value);
        }

        private bool _enableEmailNotifications;

        public bool EnableEmailNotifications
        {
            get => _enableEmailNotifications;
            set => SetProperty(ref _enableEmailNotifications, value);
        }

        private bool _promptForBirthday;

        public bool PromptForBirthday
        {
            get => _promptForBirthday;
            set => SetProperty(ref _promptForBirthday, value);
        }

        private bool _sendSmsStatuses;

        public bool SendSmsStatuses
        {
            get => _sendSmsStatuses;
            set => SetProperty(ref _sendSmsStatuses, value);
        }

        private bool _sendEmailStatuses;

        public bool SendEmailStatuses
        {
            get => _sendEmailStatuses;
            set => SetProperty(ref _sendEmailStatuses, value);
        }

        private bool _sendSmsNews;

        public bool SendSmsNews
        {
            get => _sendSmsNews;
            set => SetProperty(ref _sendSmsNews, value);
        }

        private bool _sendEmailNews;

        public bool SendEmailNews
        {
            get => _sendEmailNews;
            set => SetProperty(ref _sendEmailNews, value);
        }

        private int _selectedMonthIndex;

        private List<string> _months;

        public List<string> Months
        {
            get => _months;
            set => SetProperty(ref _months, value);
        }

        private List<int> _days;

        public List<int> Days
        {
            get => _days;
            set => SetProperty(ref _days, value);
        }

        private int _selectedDayIndex;

        public int SelectedDayIndex
        {
            get => _selectedDayIndex;
            set => SetProperty(ref _selectedDayIndex, value);
        }

        /// <summary>
        /// Month picker index 0 to 11, -1 for none. A real change rebuilds Days for month index +
        /// 1, e.g. index 1 gives February with 29 days.
        /// </summary>
        public int SelectedMonthIndex
        {
            get => _selectedMonthIndex;
            set
            {
                if (SetProperty(ref _selectedMonthIndex, value) && value > -1)
                {
                    UpdateDays(SelectedMonthIndex + 1);
                }
            }
        }

        #endregion

        #region Overrides

        private bool _mustRefresh;

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Tells the previous page whether to reload. This is set only after a successful
            // profile save.
            parameters.Add("Refresh", _mustRefresh);

            base.OnNavigatedFrom(parameters);
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            var account = await AccountServices.GetAccountData(StorageServices.UserGuid);
            Name = account.FirstName;
            Lastname = account.LastName;
            Company = account.CompanyName;
            Email = account.Email;
            _guid = account.Guid;
            _id = account.Id;

            // Keeps digits only, e.g. "(555) 123-4567" becomes "5551234567". Regex.Replace throws
            // on a null input, so OtherPhone must not be null here.
            var phone = System.Text.RegularExpressions.Regex.Replace(account.OtherPhone, "[^0-9]", string.Empty);

            // When the digits pass MatchPlainPhone, the first three become the area code and the
            // rest gets a hyphen after its third digit, e.g. "5551234567" gives "555" and
            // "123-4567". Otherwise the phone fields stay unset.
            if (RegexHelper.MatchPlainPhone(phone))
            {
                PhoneAreaCode = phone.Substring(0, 3);
                var plainPhone = phone.Substring(3);
                plainPhone = plainPhone.Insert(3, "-");
                Phone = plainPhone;
            }

            var mobile = System.Text.RegularExpressions.Regex.Replace(account.MobilePhone, "[^0-9]", string.Empty);

            if (RegexHelper.MatchPlainPhone(mobile))
            {
                MobileAreaCode = mobile.Substring(0, 3);
                var plainPhone = mobile.Substring(3);
                plainPhone = plainPhone.Insert(3, "-");
                MobilePhone = plainPhone;
            }

            // Day goes in before month: setting the month calls UpdateDays, which keeps the day
            // index if the new month has that day. Example: BirthDay 15 and BirthMonth 2 give day
            // index 14 and month index 1, February gets 29 days, and index 14 is kept.
            if (account.BirthDay.HasValue) SelectedDayIndex = account.BirthDay.Value - 1;
            if (account.BirthMonth.HasValue) SelectedMonthIndex = account.BirthMonth.Value - 1;

            SendEmailStatuses = account.SendEmailStatuses;
            SendSmsStatuses = account.SendSmsStatuses;
            SendEmailNews = account.SendEmailNews;
            SendSmsNews = account.SendSmsNews;

            // These flags come from session-wide settings, not from the account, and are not part
            // of the saved ProfileData.
            var settings = SessionServices.GlobalSettings;
            PromptForBirthday = settings.PromptForBirthday;
            EnableEmailNotifications = settings.EnableNotifications;
            EnableSmsNotifications = settings.EnableSmsServices;
        }

        #endregion

        #region Commands

        public ICommand ChangePasswordCommand { get; }

        private async Task OnChangePassword()
        {
            // A true result from the dialog shows a confirmation; any other result shows nothing.
            var changed = await new Views.ChangePasswordDialog().ChangePassword();
            if (changed)
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Your password has been changed", DefaultErrorOkButton);
            }
        }

        public ICommand SaveProfileCommand { get; }

        private async Task OnSaveProfile()
        {
            // Area code and number are joined with a space and kept only if MatchPhone accepts the
            // whole string; otherwise an empty string is sent in its place. The mobile number
            // follows the same rule.
            var phone = RegexHelper.MatchPhone(PhoneAreaCode + " " + Phone)
                ? PhoneAreaCode + " " + Phone
                : string.Empty;
            var mobilePhone = RegexHelper.MatchPhone(MobileAreaCode + " " + MobilePhone)
                ? MobileAreaCode + " " + MobilePhone
                : string.Empty;

            var profile = new ProfileData
            {
                Id = _id,
                CompanyName = Company,
                Email = Email,
                FirstName = Name,
                LastName = Lastname,
                MobilePhone = mobilePhone,
                OtherPhone = phone,
                SendEmailNews = SendEmailNews,
                SendEmailStatuses = SendEmailStatuses,
                SendSmsNews = SendSmsNews,
                SendSmsStatuses = SendSmsStatuses
            };

            // Birthday parts are sent only when picked; Days[i] equals i + 1, so day index 14
            // sends 15.
            if (SelectedDayIndex > -1) profile.BirthDay = Days[SelectedDayIndex];
            if (SelectedMonthIndex > -1) profile.BirthMonth = SelectedMonthIndex + 1;

            // A response that succeeded but carries a non-empty message is shown as an error and
            // the page stays open; only a success without a message counts as saved.
            var result = await ExecuteBlocking(AccountServices.SaveProfile, profile);
            if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
            }
            else if (result.Succeeded)
            {
                _mustRefresh = true;
                // Not awaited, so navigation back starts while the confirmation is still showing.
                DialogServices.DisplayAlertAsync(string.Empty, "Profile updated successfully", DefaultErrorOkButton);

                await NavigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// month runs 1 to 12, as DaysInMonth requires. The day index is read before Days is
        /// replaced and written back only if the new month still has that day: index 29 (day 30) is
        /// kept for April but not for February.
        /// </summary>
        private void UpdateDays(int month)
        {
            var currentDayIndex = SelectedDayIndex;

            var days = DateTime.DaysInMonth(_leapYear, month);
            Days = Enumerable.Range(1, days).ToList();

            if (currentDayIndex > -1 && Days.Count >= currentDayIndex + 1)
            {
                SelectedDayIndex = currentDayIndex;
            }
        }

        public ICommand DeleteProfileCommand { get; }

        private async Task OnDeleteProfile()
        {
            // Nothing is sent unless the user answers Yes.
            var result = await DialogServices.DisplayAlertAsync(string.Empty,
                "Deleting your profile will prevent you from logging in the app again and you will lose your settings and favorites.  Are you sure?",
                "Yes", "No");

            if (result)
            {
                var response = await ExecuteBlocking(AccountServices.DeleteProfile, StorageServices.UserGuid);
                // As with saving, a non-empty message is shown as an error and the user stays
                // signed in.
                if (response != null && response.Succeeded && response.Result != null && !string.IsNullOrEmpty(response.Result.Message))
                {
                    await DialogServices.DisplayAlertAsync(DefaultErrorTitle, response.Result.Message,
                        DefaultErrorOkButton);
                }
                else if (response.Succeeded)
                {
                    // Local storage, the cart and the session are cleared before
                    // LogoutHelper.Logout runs.
                    StorageServices.Clear();
                    StorageServices.ClearCart();
                    SessionServices.Clear();

                    await LogoutHelper.Logout(SessionServices, NavigationService, StorageServices, EventAggregator);
                }
            }
        }

        #endregion
    }
}
