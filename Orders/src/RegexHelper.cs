/*
 * Validates user-entered text for contact, address, payment and tip fields with fixed patterns.
 * Each Match method hands its input and pattern to Regex.IsMatch, which throws on null, so callers
 * must pass a non-null string.
 */
using System.Text.RegularExpressions;

namespace Orders
{
    public static class RegexHelper
    {
        /// <summary>
        /// Only the email check ignores case, which lets uppercase letters match the lowercase
        /// classes in EmailRegex.
        /// </summary>
        public static bool MatchEmail(string email) =>
            Regex.IsMatch(email, EmailRegex, RegexOptions.IgnoreCase);

        /// <summary>
        /// Needs a leading number, one space, then letters, digits, parentheses, periods, commas or
        /// spaces; "12 Main St." passes and "Main St" fails.
        /// </summary>
        public static bool MatchAddress(string address) =>
            Regex.IsMatch(address, @"^\d{1,} [a-zA-Z0-9()., ]{1,}$");

        public static bool MatchPhone(string phone) => Regex.IsMatch(phone, PhoneRegex);

        public static bool MatchPhone2(string phone) => Regex.IsMatch(phone, Phone2Regex);

        /// <summary>
        /// Ten digits with no separators.
        /// </summary>
        public static bool MatchPlainPhone(string phone) => Regex.IsMatch(phone, @"^[0-9]{10}$");

        public static bool MatchAddressNumber(string number) =>
            Regex.IsMatch(number, @"^[0-9]{1,5}$");

        public static bool MatchZipcode(string zipcode) => Regex.IsMatch(zipcode, ZipcodeRegex);

        public static bool MatchCVV(string cvv) => Regex.IsMatch(cvv, CVVRegex);

        public static bool MatchExpirationDate(string date) =>
            Regex.IsMatch(date, ExpirationDateRegex);

        public static bool MatchCreditCardNumber(string number) =>
            Regex.IsMatch(number, CreditCardNumberRegex);

        public static bool MatchGiftCardNumber(string number) =>
            Regex.IsMatch(number, GiftCardNumberRegex);

        public static bool MatchGiftCardCode(string code) => Regex.IsMatch(code, GiftCardCodeRegex);

        public static bool MatchValidCashCustomTip(string tip) =>
            Regex.IsMatch(tip, CashCustomTipAmountRegex);

        public static bool MatchValidPercentageCustomTip(string tip) =>
            Regex.IsMatch(tip, PercentageCustomTipAmountRegex);

        public static bool MatchRegisterPassword(string password) =>
            Regex.IsMatch(password, RegisterPasswordRegex);

        /// <summary>
        /// At least seven characters with at least one letter and one digit anywhere; abc1234
        /// passes and abcdefgh fails.
        /// </summary>
        public static string RegisterPasswordRegex => @"^(?=.*[a-zA-Z])(?=.*\d).{7,}$";
        public static string EmailRegex =>
            @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
        /// <summary>
        /// PhoneRegex expects 555 123-4567 and Phone2Regex expects (555) 123-4567.
        /// </summary>
        public static string PhoneRegex => @"^[0-9]{3} [0-9]{3}-[0-9]{4}$";
        public static string Phone2Regex => @"^\([0-9]{3}\) [0-9]{3}-[0-9]{4}$";
        public static string NonEmptyRegex => @"^(?!\s*$).+";
        public static string CVVRegex => @"^[0-9]{3,5}$";
        public static string ZipcodeRegex => @"^[0-9]{5}$";
        /// <summary>
        /// Month 01 to 12, then a slash and a two-digit year from 22 to 99; 07/25 passes, while
        /// 13/25 and 07/21 fail.
        /// </summary>
        public static string ExpirationDateRegex => @"^(0[1-9]|1[0-2])/([3-9][0-9]|[2][2-9])$";
        /// <summary>
        /// Four space-separated groups, the last with three or four digits, for 15 or 16 digits in
        /// total.
        /// </summary>
        public static string CreditCardNumberRegex => @"^[0-9]{4} [0-9]{4} [0-9]{4} [0-9]{3,4}$";
        public static string GiftCardNumberRegex => @"^[0-9]{16,20}$";
        public static string GiftCardCodeRegex => @"^[0-9]{3,6}$";
        /// <summary>
        /// Up to four whole digits and an optional one or two decimals; 1234.56 passes, 12345 and
        /// 5. fail.
        /// </summary>
        public static string CashCustomTipAmountRegex => @"^\d{1,4}(?:\.\d{1,2})?$";
        /// <summary>
        /// Accepts 100, 100.0, 100.00, or 0 to 99 with up to two decimals; 100.5 fails.
        /// </summary>
        public static string PercentageCustomTipAmountRegex =>
            @"^((100|100\.0|100\.00)|([0-9][0-9]?(\.[0-9]{1,2})?))$";
    }
}
