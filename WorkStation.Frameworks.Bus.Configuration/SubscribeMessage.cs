/*
 * Serializable subscription request carrying the subscriber's identity, the queue and message type
 * wanted, the filter string, and addresses for replies.
 */
namespace WorkStation.Frameworks.Bus.Configuration
{
    [System.Serializable]
    public class SubscribeMessage
    {
        public string Ip { get; set; }

        public string BusName { get; set; }

        public string SubscribeQueueName { get; set; }

        public string ReceiveQueue { get; set; }

        public string MessageType { get; set; }

        public string Filter { get; set; }

        public string SystemQueue { get; set; }
    }
}
