using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace LanneDor.MELTANIA.Common
{
    public static class Validations
    {
        /// <summary>
        /// A value that is not blank and holds no markup characters.
        /// </summary>
        public static bool IsValidString(this string value)
        {
            return !string.IsNullOrWhiteSpace(value) && value.IndexOfAny(new[] { '<', '>' }) < 0;
        }

        public static bool IsValidEmailAddress(string value)
        {
            return !string.IsNullOrWhiteSpace(value) && MailAddress.TryCreate(value, out MailAddress address) && address.Address == value.Trim();
        }

        /// <summary>
        /// At least 8 characters with an upper-case letter, a lower-case letter, a digit and a
        /// symbol.
        /// </summary>
        public static bool IsValidPassword(string value, out string message)
        {
            message = string.Empty;
            if (string.IsNullOrEmpty(value) || value.Length < 8 || !value.Any(char.IsUpper) || !value.Any(char.IsLower)
                || !value.Any(char.IsDigit) || value.All(char.IsLetterOrDigit))
            {
                message = "Password must be at least 8 characters long and contain an upper-case letter, a lower-case letter, a digit and a symbol.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// A tenant name: letters, digits and hyphens, starting with a letter or digit.
        /// </summary>
        public static bool IsValidTenant(string value)
        {
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, "^[A-Za-z0-9][A-Za-z0-9-]*$");
        }
    }
}
