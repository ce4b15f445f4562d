/*
 * Pairs a notification with a message id and queues it on the network as a NOTIFICATION packet:
 * the status byte, then the given contact's ID, then the id.
 */
namespace ChatAPI {
    public class ChatStatus {
        public readonly Notification Status;
        public readonly int MessageId;

        public ChatStatus(Notification status, int messageId) {
            Status = status;
            MessageId = messageId;
        }

        public void TransmitTo(Contact contact) {
            NSerializer n = new NSerializer(TypeHeader.NOTIFICATION);
            n.Add((byte)Status);
            n.Add(contact.ID);
            n.Add(MessageId);
            Network.Enqueue(n);
        }
    }
}
