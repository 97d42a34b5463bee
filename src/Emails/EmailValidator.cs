/*
 * Checks email strings against a loose pattern: the string must be non-blank and contain one "@",
 * followed by a final dot segment of two to four characters.
 */
using Zalrivel.Sitefinity.Utils.Emails.Interfaces;
using System.Text.RegularExpressions;

namespace Zalrivel.Sitefinity.Utils.Emails
{
    public class EmailValidator : IEmailValidator
    {
        /// <summary>
        /// Simple email validation that makes sure email contains an "@" symbol and ends in a "." and two to four characters.
        /// </summary>
        const string EmailRegex = @"^[^@\s]+@[^@\s]+(\.[^@\s]{2,4})$";

        /// <summary>
        /// Returns true if email is a valid format, otherwise returns false.
        /// </summary>
        public bool GetIsValid(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            var regex = new Regex(EmailRegex);

            return regex.IsMatch(email);
        }
    }
}
