/*
 * Strips formatting from phone strings: FormatPhone removes a space and a dash only at fixed
 * positions, while FormatPhone2 removes every parenthesis, space and dash.
 */
using System;

namespace Orders
{
    public static class PhoneParser
    {
        public static string FormatPhone(string phone)
        {
            var newPhone = phone;
            // "555 123-4567" has 12 chars and loses the space, then loses the dash at index 6,
            // giving "5551234567".
            if (newPhone.Length == 12 && newPhone[3] == ' ')
            {
                newPhone = newPhone.Remove(3, 1);
            }

            if (newPhone.Length == 11 && newPhone[6] == '-')
            {
                newPhone = newPhone.Remove(6, 1);
            }

            return newPhone;
        }

        public static string FormatPhone2(string phone)
        {
            return phone.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty);
        }
    }
}
