namespace ChatAPI
{
    using System;

    /// <summary>
    /// One chat of a conversation. It is the IProgress that Network reports an outgoing chat's
    /// transfer to.
    /// </summary>
    public class ChatMessage : IProgress
    {
        public enum TypeChat : byte
        {
            TEXT = 0
        }

        public enum TypeDirection : byte
        {
            IN = 0,
            OUT
        }

        /// <summary>
        /// Raised on every transfer step of an outgoing chat.
        /// </summary>
        public static Action<ChatMessage> OnProgress;

        public readonly Contact Contact;
        public readonly TypeChat Type;
        public readonly int MessageId;
        public readonly string Message;
        public readonly Attachment Attachment;
        public readonly DateTime Time;
        public readonly TypeDirection Direction;
        public Notification Status;

        public int ProgressCurrent;
        public int ProgressMax;

        public ChatMessage(Contact contact, TypeChat type, int messageId, string message, Attachment attachment,
                           DateTime time, Notification status, TypeDirection direction)
        {
            Contact = contact;
            Type = type;
            MessageId = messageId;
            Message = message;
            Attachment = attachment;
            Time = time;
            Status = status;
            Direction = direction;
        }

        public static int CompareTimeReverse(ChatMessage a, ChatMessage b)
        {
            return -DateTime.Compare(a.Time, b.Time);
        }

        /// <summary>
        /// A failed transfer marks the chat CHAT_SEND_FAIL, so it can be resent.
        /// </summary>
        public void SetProgress(bool success, int current, int max)
        {
            ProgressCurrent = current;
            ProgressMax = max;

            if (!success)
                Conversation.SetChatStatus(Contact, new ChatStatus(Notification.CHAT_SEND_FAIL, MessageId));

            if (OnProgress != null)
                OnProgress(this);
        }
    }
}
