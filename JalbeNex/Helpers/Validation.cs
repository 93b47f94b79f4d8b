using System.Text.RegularExpressions;

namespace JalbeNex.Helpers
{
    public static class Validation
    {
        /// <summary>
        /// True for an address of the form name@domain.tld with no spaces.
        /// </summary>
        public static bool MailIsValid(string Mail)
        {
            return Mail != null && Regex.IsMatch(Mail, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
