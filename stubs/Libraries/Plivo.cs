// Stand-in for Plivo (the Plivo SMS gateway client): new PlivoApi(authId, authToken) and
// api.Message.Create(destinations, text, source). Nothing is sent: each message is kept in the
// static, thread-safe PlivoApi.Outbox (PlivoApi.ClearOutbox() empties it), and the call answers
// with generated message ids.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plivo
{
    public class PlivoApi
    {
        private static readonly object _outboxLock = new object();
        private static readonly List<SentMessage> _outbox = new List<SentMessage>();

        public PlivoApi(string authId, string authToken)
        {
            AuthId = authId;
            Message = new MessageInterface(this);
        }

        public string AuthId { get; }

        public MessageInterface Message { get; }

        /// <summary>
        /// A copy of the messages "sent" so far, oldest first.
        /// </summary>
        public static IReadOnlyList<SentMessage> Outbox
        {
            get
            {
                lock (_outboxLock)
                {
                    return _outbox.ToList();
                }
            }
        }

        public static void ClearOutbox()
        {
            lock (_outboxLock)
            {
                _outbox.Clear();
            }
        }

        internal static void AddToOutbox(SentMessage message)
        {
            lock (_outboxLock)
            {
                _outbox.Add(message);
            }
        }
    }

    public class MessageInterface
    {
        private readonly PlivoApi _api;

        internal MessageInterface(PlivoApi api)
        {
            _api = api;
        }

        /// <summary>
        /// Records one message to the destinations and answers with one id per destination.
        /// </summary>
        public MessageCreateResponse Create(List<string> destinations, string text, string source)
        {
            List<string> to = destinations?.ToList() ?? new List<string>();
            List<string> ids = to.Select(d => Guid.NewGuid().ToString()).ToList();

            PlivoApi.AddToOutbox(new SentMessage(_api.AuthId, source, to, text, ids));

            return new MessageCreateResponse
            {
                ApiId = Guid.NewGuid().ToString(),
                Message = "message(s) queued",
                MessageUuid = ids
            };
        }
    }

    public class MessageCreateResponse
    {
        public string ApiId { get; set; }

        public string Message { get; set; }

        public List<string> MessageUuid { get; set; }
    }

    public class SentMessage
    {
        public SentMessage(string authId, string source, IReadOnlyList<string> destinations, string text, IReadOnlyList<string> messageUuids)
        {
            AuthId = authId;
            Source = source;
            Destinations = destinations;
            Text = text;
            MessageUuids = messageUuids;
        }

        public string AuthId { get; }

        public string Source { get; }

        public IReadOnlyList<string> Destinations { get; }

        public string Text { get; }

        public IReadOnlyList<string> MessageUuids { get; }
    }
}
