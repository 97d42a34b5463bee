/*
 * Formats or strips phone strings; stripCountry defaults to false in both methods.
 */
namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IPhoneUtils
    {
        string FormatPhone(string phone, bool stripCountry = false);
        string StripPhone(string phone, bool stripCountry = false);
    }
}
