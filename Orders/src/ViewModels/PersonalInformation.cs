/*
 * Checkout form for the customer's personal details and notification preferences. Create builds it
 * with a callback and calls LoadData, which reads the notification switches from the session's
 * global settings and then restores saved details from storage. The identity and account setters
 * run the callback after every assignment, including those made while loading, while the
 * notification preference setters do not. SaveData writes a snapshot back to
 * StorageServices.PersonalInformation, and IsValid checks the required fields and the phone and
 * email patterns.
 */
using System;
using Orders.Api.Data;
using Orders.Helpers;
using Prism.Events;
using Shared;

namespace Orders.ViewModels
{
    public class PersonalInformation : ViewModelBase
    {
        private string _name;
        private string _lastname;
        private string _company;
        private string _phone;
        private bool _isMobilePhone;
        private bool _createAccount;
        private string _email;
        private string _password;
        /// <summary>
        /// Runs after each assignment to the identity and account properties, whether or not the
        /// value changed. It may be null.
        /// </summary>
        private Action _personalInformationChanged;
        private bool _sendSmsStatuses;
        private bool _sendEmailStatuses;
        private bool _sendSmsNews;
        private bool _sendEmailNews;
        /// <summary>
        /// This switch and EnableEmailNotifications come from global settings, and they decide
        /// whether saved notification preferences are restored.
        /// </summary>
        private bool _enableSmsNotifications;
        private bool _enableEmailNotifications;

        public PersonalInformation(Action personalInformationChanged)
        {
            _personalInformationChanged = personalInformationChanged;
        }

        public string Name
        {
            get => _name;
            set
            {
                SetProperty(ref _name, value);
                _personalInformationChanged?.Invoke();
            }
        }

        public string Lastname
        {
            get => _lastname;
            set
            {
                SetProperty(ref _lastname, value);
                _personalInformationChanged?.Invoke();
            }
        }

        /// <summary>
        /// Company also runs the callback, but IsValid does not require it and the saved snapshot
        /// has no field for it.
        /// </summary>
        public string Company
        {
            get => _company;
            set
            {
                SetProperty(ref _company, value);
                _personalInformationChanged?.Invoke();
            }
        }

        public string Phone
        {
            get => _phone;
            set
            {
                SetProperty(ref _phone, value);
                _personalInformationChanged?.Invoke();
            }
        }

        public bool IsMobilePhone
        {
            get => _isMobilePhone;
            set
            {
                SetProperty(ref _isMobilePhone, value);
                _personalInformationChanged?.Invoke();
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                SetProperty(ref _email, value);
                _personalInformationChanged?.Invoke();
            }
        }

        public bool CreateAccount
        {
            get => _createAccount;
            set
            {
                SetProperty(ref _createAccount, value);
                _personalInformationChanged?.Invoke();
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                SetProperty(ref _password, value, PasswordStorageKey);
                _personalInformationChanged?.Invoke();
            }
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

        public bool IsValid
        {
            get
            {
                // Password is required only when an account is being created. Company is never
                // required.
                if (string.IsNullOrEmpty(Name)
                    || string.IsNullOrEmpty(Lastname)
                    || string.IsNullOrEmpty(Phone)
                    || string.IsNullOrEmpty(Email)
                    || (CreateAccount && string.IsNullOrEmpty(Password)))
                {
                    return false;
                }

                // Pattern checks run only after every required field is non-empty, so the regex
                // helpers never see a null phone or email.
                if (!RegexHelper.MatchPhone(Phone))
                {
                    return false;
                }

                if (!RegexHelper.MatchEmail(Email))
                {
                    return false;
                }

                return true;
            }
        }

        #region Métodos
        /// <summary>
        /// Each restored value in LoadData goes through its setter, so the callback can fire many
        /// times before Create returns.
        /// </summary>
        public static PersonalInformation Create(Action updateCanContinue)
        {
            var vm = new PersonalInformation(updateCanContinue);
            vm.LoadData();
            return vm;
        }

        public void SaveData()
        {
            // IsMobilePhone is always saved as true whatever the property holds. The preference
            // flags are saved even when their channel is disabled.
            StorageServices.PersonalInformation = new PersonalInformationData(Name, Lastname, Phone, true, Email, CreateAccount, Password, SendSmsStatuses, SendEmailStatuses, SendSmsNews, SendEmailNews);

        }

        public void LoadData()
        {
            var settings = SessionServices.GlobalSettings;

            // The switches are set before saved preferences are read, because the checks below
            // depend on them.
            EnableEmailNotifications = settings.EnableNotifications;
            EnableSmsNotifications = settings.EnableSmsServices;

            var personalInformation = StorageServices.PersonalInformation;

            if (personalInformation != null)
            {
                Name = personalInformation.Name;
                Lastname = personalInformation.LastName;
                Phone = personalInformation.Phone;
                // The mobile flag is forced to true rather than restored.
                IsMobilePhone = true;
                Email = personalInformation.Email;
                CreateAccount = personalInformation.CreateAccount;
                Password = personalInformation.Password;

                // Email preferences are restored only while email notifications are enabled.
                // Otherwise they stay false.
                if (EnableEmailNotifications)
                {
                    SendEmailNews = personalInformation.SendEmailNews;
                    SendEmailStatuses = personalInformation.SendEmailStatuses;
                }

                // SMS preferences follow the same rule, depending on the SMS switch.
                if (EnableSmsNotifications)
                {
                    SendSmsStatuses = personalInformation.SendSmsStatuses;
                    SendSmsNews = personalInformation.SendSmsNews;
                }

            }
        }

        #endregion
    }
}
