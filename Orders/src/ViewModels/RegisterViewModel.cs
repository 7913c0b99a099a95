/*
 * Collects sign-up details, validates them, and sends a RegisterData request through
 * OnboardingServices.Register. The birthday picker uses two lists: twelve month names and a day
 * list rebuilt for the selected month, with -1 meaning no choice. Global settings read in
 * OnInitialize set the notification and birthday Enable flags. After a successful registration,
 * OneSignal tags are set from the chosen opt-ins, the form is cleared and the modal page closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api;
using Orders.Api.Data;
using Orders.Helpers;
using Shared;
using UXDivers.Grial;
using Prism.Navigation;
using OneSignalSDK.Xamarin;

namespace Orders.ViewModels
{
    public class RegisterViewModel : ViewModelBase
    {
        private string _firstName;
        private string _lastName;
        private string _email;
        private string _mobilePhone;
        private string _registerPassword;
        private bool _enableSmsNotifications;
        private bool _enableEmailNotifications;
        private bool _promptForBirthday;
        private bool _sendSmsNotifications;
        private bool _sendEmailNotifications;
        private int _selectedMonthIndex;
        private List<string> _months;
        private int _selectedDayIndex;
        private List<int> _days;
        private bool _sendSmsStatuses;
        private bool _sendEmailStatuses;
        private bool _sendSmsNews;
        private bool _sendEmailNews;
        /// <summary>
        /// Days are counted in a leap year, so February offers 29 days whatever year the user was
        /// born.
        /// </summary>
        private const int _leapYear = 2020;

        public RegisterViewModel(INavigationService navigationService) : base(navigationService)
        {
            Months = new List<string>()
            {
                "January",
                "February",
                "March",
                "April",
                "May",
                "June",
                "July",
                "August",
                "September",
                "October",
                "November",
                "December"
            };

            // December gives an initial 31-day list. Both indices are then set to -1 so nothing is
            // preselected.
            UpdateDays(12);
            SelectedMonthIndex = -1;
            SelectedDayIndex = -1;

            SignUpCommand = new XCommand(OnSignUp);
        }

        public ICommand SignUpCommand { get; }

        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string MobilePhone
        {
            get => _mobilePhone;
            set => SetProperty(ref _mobilePhone, value);
        }

        public string RegisterPassword
        {
            get => _registerPassword;
            set => SetProperty(ref _registerPassword, value);
        }

        public bool SendSmsNotifications
        {
            get => _sendSmsNotifications;
            set => SetProperty(ref _sendSmsNotifications, value);
        }

        public bool SendEmailNotifications
        {
            get => _sendEmailNotifications;
            set => SetProperty(ref _sendEmailNotifications, value);
        }

        public List<string> Months
        {
            get => _months;
            set => SetProperty(ref _months, value);
        }

        public List<int> Days
        {
            get => _days;
            set => SetProperty(ref _days, value);
        }

        public int SelectedDayIndex
        {
            get => _selectedDayIndex;
            set => SetProperty(ref _selectedDayIndex, value);
        }

        public int SelectedMonthIndex
        {
            get => _selectedMonthIndex;
            set
            {
                // Days are rebuilt only on a real change to a valid month. The index is
                // zero-based, so index 1 becomes month 2 and a 29-day list. Setting -1 keeps the
                // previous list.
                if (SetProperty(ref _selectedMonthIndex, value) && value >= 0)
                {
                    UpdateDays(SelectedMonthIndex + 1);
                }
            }
        }

        #region Notifications Preferences
        public bool EnableSmsNotifications
        {
            get => _enableSmsNotifications;
            set => SetProperty(ref _enableSmsNotifications, value);
        }

        public bool EnableEmailNotifications
        {
            get => _enableEmailNotifications;
            set => SetProperty(ref _enableEmailNotifications, value);
        }

        public bool PromptForBirthday
        {
            get => _promptForBirthday;
            set => SetProperty(ref _promptForBirthday, value);
        }

        public bool SendSmsStatuses
        {
            get => _sendSmsStatuses;
            set => SetProperty(ref _sendSmsStatuses, value);
        }

        public bool SendEmailStatuses
        {
            get => _sendEmailStatuses;
            set => SetProperty(ref _sendEmailStatuses, value);
        }

        public bool SendSmsNews
        {
            get => _sendSmsNews;
            set => SetProperty(ref _sendSmsNews, value);
        }

        public bool SendEmailNews
        {
            get => _sendEmailNews;
            set => SetProperty(ref _sendEmailNews, value);
        }
        #endregion

        protected override void OnInitialize(INavigationParameters parameters)
        {
            // GlobalSettings must be set before this page initializes; the splash page stores it
            // after loading.
            var globalSettings = SessionServices.GlobalSettings;

            PromptForBirthday = globalSettings.PromptForBirthday;
            EnableEmailNotifications = globalSettings.EnableNotifications;
            EnableSmsNotifications = globalSettings.EnableSmsServices;
        }

        private async Task OnSignUp()
        {
            // Checks run in order and stop at the first failure, so only one error shows at a
            // time: required fields first, then phone, email and password format.
            if (string.IsNullOrEmpty(Email)
                || string.IsNullOrEmpty(MobilePhone)
                || string.IsNullOrEmpty(RegisterPassword)
                || string.IsNullOrEmpty(FirstName)
                || string.IsNullOrEmpty(LastName))
            {
                await ShowError("Complete required fields");
                return;
            }

            if (!RegexHelper.MatchPhone(MobilePhone))
            {
                await ShowError("The mobile number is not valid");
                return;
            }

            if (!RegexHelper.MatchEmail(Email))
            {
                await ShowError("The entered email is not valid");
                return;
            }

            if (!RegexHelper.MatchRegisterPassword(RegisterPassword))
            {
                await ShowError("Password needs to be minimum 7 characters long and contain both letters and number");
                return;
            }

                var request = new RegisterData()
            {
                FirstName = FirstName,
                LastName = LastName,
                Email = Email,
                MobilePhone = MobilePhone,
                Password = RegisterPassword,
                SendEmailNews = SendEmailNews,
                SendEmailStatuses = SendEmailStatuses,
                SendSmsNews = SendSmsNews,
                SendSmsStatuses = SendSmsStatuses,
            };

            // Birthday is optional and each part is sent on its own. The day is the value in Days,
            // not the index, so index 4 sends 5. The month index is zero-based, so index 2 sends
            // 3.
            if (SelectedDayIndex > -1)
            {
                request.BirthDay = Days[SelectedDayIndex];
            }

            if (SelectedMonthIndex > -1)
            {
                request.BirthMonth = SelectedMonthIndex + 1;
            }

            var result = await ExecuteBlocking<RegisterData, ResultMessageData>(OnboardingServices.Register, request);
            // A successful response that carries a message is treated as a rejection. The message
            // is shown and the form keeps its contents.
            if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
                return;
            }

            if (result.Succeeded)
            {
                // The tag calls are not awaited, so clearing and closing the page go ahead without
                // waiting for them. FirstName is tagged with an empty value.
                OneSignal.Default.SendTag("FirstName", string.Empty).Forget();

                // OptInOffers is true when either news channel was chosen. OptInOrderStatus below
                // follows the same rule for the two status channels.
                if (SendSmsNews || SendEmailNews)
                {
                    OneSignal.Default.SendTag("OptInOffers", "true").Forget();
                }
                else
                {
                    OneSignal.Default.SendTag("OptInOffers", "false").Forget();
                }

                if (SendEmailStatuses || SendSmsStatuses)
                {
                    OneSignal.Default.SendTag("OptInOrderStatus", "true").Forget();
                }
                else
                {
                    OneSignal.Default.SendTag("OptInOrderStatus", "false").Forget();
                }
                
                ClearForm();
                await NavigationService.GoBackAsync(useModalNavigation: true);
            }
        }

        /// <summary>
        /// Resets the entries, the opt-ins and both birthday indices. The Enable flags and
        /// PromptForBirthday are untouched. Because the month goes to -1, the Days list stays as it
        /// was.
        /// </summary>
        private void ClearForm()
        {
            FirstName = LastName = Email = MobilePhone = RegisterPassword = string.Empty;

            SendEmailNews = SendSmsNews = SendEmailStatuses = SendSmsStatuses = false;
            SelectedDayIndex = -1;
            SelectedMonthIndex = -1;
        }

        private async Task ShowError(string message)
        {
            await DialogServices.DisplayAlertAsync(string.Empty, message, DefaultErrorOkButton);
        }

        /// <summary>
        /// Expects a month from 1 to 12, since DateTime.DaysInMonth throws outside that range. Day
        /// values start at 1, so month 4 gives 1 to 30.
        /// </summary>
        private void UpdateDays(int month)
        {
            var daysInMonth = DateTime.DaysInMonth(_leapYear, month);
            Days = Enumerable.Range(1, daysInMonth).ToList();
        }
    }
}
