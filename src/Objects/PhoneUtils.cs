using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using System.Text.RegularExpressions;

namespace Zalrivel.Sitefinity.Utils.Objects
{
	/// <summary>
	/// Class for dealing with phone numbers
	/// </summary>
	public class PhoneUtils : IPhoneUtils
	{
        /// <summary>
        /// US-style layout from the digit count: 7 digits "555-1234", 10 digits "(212) 555-1234",
        /// 12 digits "+44 (212) 555-1234". Fewer than 7 digits, and 8 or 9 digits, are returned bare.
        /// </summary>
        public string FormatPhone(string phone, bool stripCountry=false)
		{
			if (string.IsNullOrWhiteSpace(phone))
			{
				return "";
			}

			// remove everything but digits
			var numbersOnly = StripPhone(phone, stripCountry);
			var length = numbersOnly.Length;

			if (length < 7 || length == 8 || length == 9)
			{
				return numbersOnly;
			}

			var hasCountry = length > 10;
			var hasAreaCode = length >= 10;
			var exchangeIndex = length - 7;
			var lineNumberIndex = length - 4;
			var toReturn = numbersOnly.Substring(exchangeIndex, 3) + "-" + numbersOnly.Substring(lineNumberIndex);

			if (hasAreaCode)
			{
				var areaCodeIndex = length - 10;
				toReturn = "(" + numbersOnly.Substring(areaCodeIndex, 3) + ") " + toReturn;

				if (hasCountry && !stripCountry)
				{
					// Everything in front of the last 10 digits is treated as the country code.
					var countryIndex = length - 10;
					toReturn = "+" + numbersOnly.Substring(0, countryIndex) + " " + toReturn;
				}	
			}

			return toReturn;
		}

        public string StripPhone(string phone, bool stripCountry = false)
		{
			if (string.IsNullOrWhiteSpace(phone))
			{
				return "";
			}

			var trimmed = phone.Trim();

			// check for visible spaces, dashes, (, ), etc
			trimmed = Regex.Replace(trimmed, "[^0-9]", "", RegexOptions.Compiled);

		    // Keeps only the last 10 digits, for example "+1 212 555 1234" gives "2125551234".
		    if (stripCountry && trimmed.Length > 10)
		    {
		        var countryIndex = trimmed.Length - 10;
		        trimmed = trimmed.Substring(countryIndex);
		    }

			return trimmed;
		}
	}
}
