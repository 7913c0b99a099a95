/*
 * Stored snapshot of the personal-information form, written by PersonalInformation.SaveData and
 * read by its LoadData. It holds identity, account and notification preference fields but no
 * company.
 */
namespace Orders.ViewModels
{
    public class PersonalInformationData
    {
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public bool IsMobilePhone { get; set; }
        public string Email { get; set; }
        public bool CreateAccount { get; set; }
        public string Password { get; set; }

        public bool SendSmsStatuses { get; set; }
        public bool SendEmailStatuses { get; set; }
        public bool SendSmsNews { get; set; }
        public bool SendEmailNews { get; set; }

        /// <summary>
        /// The positional order matters because SaveData passes its values by position. In
        /// particular, the four preference flags go SMS statuses, email statuses, SMS news, then
        /// email news, and swapping two of them would store the wrong preference without any error.
        /// </summary>
        public PersonalInformationData(string name, string lastname, string phone, 
            bool isMobilePhone, string email, bool createAccount, string password, 
            bool sendSmsStatuses, bool sendEmailStatuses, bool sendSmsNews, bool sendEmailNews)
        {
            Name = name;
            LastName = lastname;
            Phone = phone;
            IsMobilePhone = isMobilePhone;
            Email = email;
            CreateAccount = createAccount;
            Password = password;
            SendSmsStatuses = sendSmsStatuses;
            SendEmailStatuses = sendEmailStatuses;
            SendSmsNews = sendSmsNews;
            SendEmailNews = sendEmailNews;
        }
    }
}
