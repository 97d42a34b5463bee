/*
 * Turns raw facet response values into strings according to a facet field type name. Dates become
 * UTC timestamps in a fixed ISO-style format, whole and decimal numbers are reparsed, and decimal
 * commas become dots so output does not depend on culture.
 */
using System;
using System.Timers;

static class SearchFacetsExtensions
{
    #region Constants

    internal const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

    #endregion

    #region Internal methods

    internal static string FormatDecimalSeparator(this string decimalString)
    {
        return decimalString.Replace(",", ".");
    }

    internal static string ConvertResponseValueToString(this object responseValue, string facetFieldType)
    {
        if (responseValue == null)
        {
            return string.Empty;
        }

        switch (facetFieldType)
        {
            case "DateAndTime":
                DateTime outDate;
                // A failed parse leaves DateTime.MinValue, so unparseable text yields the minimum
                // date rather than an error.
                DateTime.TryParse(responseValue.ToString(), out outDate);
                return outDate.ToUniversalTime().ToString(DateTimeFormat);
            case "NumberWhole":
                int outInt;
                // Unparseable text becomes 0, here and for decimals below.
                int.TryParse(responseValue.ToString(), out outInt);
                return outInt.ToString();
            case "NumberDecimal":
                decimal outDec;
                decimal.TryParse(responseValue.ToString(), out outDec);
                // With a comma culture, 1.5 prints as "1,5" and the replace turns it into "1.5".
                return outDec.ToString().FormatDecimalSeparator();
            default:
                return responseValue.ToString();
        }
    }

    #endregion
}
