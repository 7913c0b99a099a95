/*
 * Request and reply shapes for the account calls. AccountData carries a user's full profile with
 * contact details and notification choices, and ProfileData is the editable subset sent back on a
 * profile update. ChangePasswordData names the user by Guid, and UserData is the smaller set kept
 * on the device. UserOverviewData sums up order counts with pending and unrated orders, and
 * UserCreditData lists saved payments with house credit. None of these types hold logic.
 */
using System.Collections.Generic;

namespace Orders.Api.Data
{
    public class AccountData
    {
        public int Id { get; set; }
        public string Guid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        public string OtherPhone { get; set; }
        public string CompanyName { get; set; }
        /// <summary>
        /// BirthDay and BirthMonth are nullable, so a user who gave no birthday has null rather
        /// than 0; no year is kept.
        /// </summary>
        public int? BirthDay { get; set; }
        public int? BirthMonth { get; set; }
        /// <summary>
        /// There are four separate opt-ins, for news and for statuses, each by email and by SMS.
        /// </summary>
        public bool SendEmailNews { get; set; }
        public bool SendEmailStatuses { get; set; }
        public bool SendSmsNews { get; set; }
        public bool SendSmsStatuses { get; set; }
    }

    /// <summary>
    /// Profile update; the user is the one of the bearer token and Id must be theirs.
    /// </summary>
    public class ProfileData
    {
        /// <summary>
        /// Unlike AccountData, this type carries no Guid; the int Id alone ties the update to the
        /// user.
        /// </summary>
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        public string OtherPhone { get; set; }
        public string CompanyName { get; set; }
        public int? BirthDay { get; set; }
        public int? BirthMonth { get; set; }
        public bool SendEmailNews { get; set; }
        public bool SendEmailStatuses { get; set; }
        public bool SendSmsNews { get; set; }
        public bool SendSmsStatuses { get; set; }
    }

    public class ChangePasswordData
    {
        /// <summary>
        /// Here the user is named by Guid, not by the int Id that ProfileData uses.
        /// </summary>
        public string UserGuid { get; set; }
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
    }

    /// <summary>
    /// The signed-in user's details kept on the device.
    /// </summary>
    public class UserData
    {
        public string UserName { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobilePhone { get; set; }
        public string OtherPhone { get; set; }
        /// <summary>
        /// Only the news opt-ins are kept on the device; the status opt-ins of AccountData are not
        /// part of this shape.
        /// </summary>
        public bool SendEmailNews { get; set; }
        public bool SendSmsNews { get; set; }
    }

    public class UserOverviewData
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        public int OrderHistoryCount { get; set; }
        public bool HasPayments { get; set; }
        public bool HasRewards { get; set; }
        /// <summary>
        /// These lists use OrderTemplate, the same row type as the order history lists.
        /// </summary>
        public List<OrderTemplate> PendingOrders { get; set; }
        public List<OrderTemplate> UnratedOrders { get; set; }
    }

    /// <summary>
    /// Saved payment methods and house credit of a user.
    /// </summary>
    public class UserCreditData
    {
        public List<UserPaymentData> Payments { get; set; }
        /// <summary>
        /// House credit is a decimal, like the other money amounts in these shapes.
        /// </summary>
        public decimal HouseCredit { get; set; }
    }
}
