/*
 * Exception for invalid input, with a generic default message.
 */
namespace Zalrivel.Sitefinity.Utils.Exceptions
{
    public class ValidationException : System.Exception
    {
        public ValidationException(string message = "One or more fields is missing or invalid") : base(message) { }
    }
}
