/*
 * Holds the Plivo auth id, auth token and sender number decoded from the SMS provider config JSON.
 */
namespace Zalrivel.Sitefinity.Utils.SMS
{
    public class PlivoSettings
    {
        public string AuthId { get; set; }
        public string AuthToken { get; set; }
        public string SourcePhone { get; set; }
    }
}
