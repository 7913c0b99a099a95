/*
 * Login reply and registration request shapes. LoginData carries a Token together with the user's
 * Id, Guid, names, phones and news opt-ins. RegisterData holds what a new account is created from.
 */
namespace Orders.Api.Data
{
    public class LoginData
    {
        public int Id { get; set; }
        public string Guid { get; set; }
        public string Token { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobilePhone { get; set; }
        public string OtherPhone { get; set; }
        public bool SendEmailNews { get; set; }
        public bool SendSmsNews { get; set; }
    }

    public class RegisterData
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        /// <summary>
        /// Registration takes a password but no OtherPhone or CompanyName, which AccountData has.
        /// </summary>
        public string Password { get; set; }
        public int? BirthDay { get; set; }
        public int? BirthMonth { get; set; }
        public bool SendEmailNews { get; set; }
        public bool SendEmailStatuses { get; set; }
        public bool SendSmsNews { get; set; }
        public bool SendSmsStatuses { get; set; }
    }
}
