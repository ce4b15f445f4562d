/*
 * Binary record stores built on DynamicBlockDB, each turning one record type into a byte block and
 * back and loading its file in the constructor. The chat, status and feed stores write fields with
 * Serializer and read them back in the same order with Deserializer. Reading returns null as soon
 * as a field is missing or an enum byte is not a defined value. The string store encodes each
 * string whole with its StringEncoder. DataStorage opens these stores, and stored contact IDs are
 * resolved through DataStorage.FindContact.
 */
namespace ChatAPI
{
    using System;
    using System.Collections.Generic;

    public class ChatMessageDB : DynamicBlockDB<ChatMessage>
    {
        public ChatMessageDB(string fileName) : base(fileName) { LoadBlocks(); }

        /// <summary>
        /// Field order here is the record layout and must match the reader below. A null contact is
        /// written as an empty ID and a missing attachment as an empty file name, so the reader
        /// still finds every field.
        /// </summary>
        protected override byte[] TransformBlock(ChatMessage value)
        {
            Serializer buf = new Serializer();

            buf.Add(value.Contact == null ? string.Empty : value.Contact.ID);
            buf.Add((byte)value.Type);
            buf.Add(value.MessageId);
            buf.Add(value.Message);
            buf.Add(value.Attachment == null ? string.Empty : value.Attachment.FileName);
            buf.Add(Util.EmptyBytes); // void for attachment size
            buf.Add(value.Time);
            buf.Add((byte)value.Status);
            buf.Add((byte)value.Direction);
            return buf.ToArray();
        }

        /// <summary>
        /// Returns null at the first field that cannot be extracted, or whose byte is not a defined
        /// TypeChat, Notification or TypeDirection value. The buffer is handed to
        /// Attachment.Deserialize at the point where the writer put the attachment fields, between
        /// the message and the time.
        /// </summary>
        protected override ChatMessage TransformBlock(byte[] block, int index, int count)
        {
            Deserializer buf = new Deserializer(block, index, count);

            string chatWith = null, message = null;
            if (!buf.Extract(ref chatWith)) return null;

            byte type = 0;
            if (!buf.Extract(ref type) || !Enums<ChatMessage.TypeChat>.IsDefined(type)) return null;

            int messageId = 0;
            if (!buf.Extract(ref messageId)) return null;

            if (!buf.Extract(ref message)) return null;
            Attachment attachment = Attachment.Deserialize(buf);
            
            DateTime time = default(DateTime);
            if (!buf.Extract(ref time)) return null;

            byte status = 0;
            if (!buf.Extract(ref status) || !Enums<Notification>.IsDefined(status)) return null;
            
            byte direction = 0;
            if (!buf.Extract(ref direction) || !Enums<ChatMessage.TypeDirection>.IsDefined(direction)) return null;

            // An ID not found among the listed contacts yields a new Contact built from it, and
            // that contact is not added to DataStorage.
            Contact contact = DataStorage.FindContact(chatWith);
            if (contact == null)
                contact = new Contact(chatWith);

            return new ChatMessage(contact, (ChatMessage.TypeChat)type, messageId, message, attachment, time,
                                   (Notification)status, (ChatMessage.TypeDirection)direction);
        }

        /// <summary>
        /// Linear scan of the loaded blocks that returns the position of the first message with
        /// this ID, or -1 when none matches, for callers that then index into the store or call
        /// RemoveAt.
        /// </summary>
        public int FindChatIndex(int messageId)
        {
            List<ChatMessage> list = m_blocks;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].MessageId == messageId)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Same scan as FindChatIndex, but returns the message itself, or null when no message has
        /// this ID.
        /// </summary>
        public ChatMessage FindChat(int messageId)
        {
            foreach (ChatMessage item in m_blocks)
            {
                if (item.MessageId == messageId)
                    return item;
            }
            return null;
        }
    }

    public class ChatStatusDB : DynamicBlockDB<ChatStatus>
    {
        public ChatStatusDB(string fileName) : base(fileName) { LoadBlocks(); }

        /// <summary>
        /// Layout is the status byte followed by the message ID, the order in which the reader
        /// below extracts them.
        /// </summary>
        protected override byte[] TransformBlock(ChatStatus value)
        {
            Serializer buf = new Serializer();
            buf.Add((byte)value.Status);
            buf.Add(value.MessageId);
            return buf.ToArray();
        }

        /// <summary>
        /// Null when either field is missing or the status byte is not a defined Notification.
        /// </summary>
        protected override ChatStatus TransformBlock(byte[] block, int index, int count)
        {
            Deserializer buf = new Deserializer(block, index, count);

            byte status = 0;
            if (!buf.Extract(ref status) || !Enums<Notification>.IsDefined(status)) return null;

            int id = 0;
            if (!buf.Extract(ref id)) return null;

            return new ChatStatus((Notification)status, id);
        }
    }

    public class StringDB : DynamicBlockDB<string>
    {
        private StringEncoder m_encode;
        /// <summary>
        /// The encoder serves both directions and is stored before LoadBlocks, so the decoding
        /// override already has it if loading calls it.
        /// </summary>
        public StringDB(string fileName, StringEncoder encode) : base(fileName)
        {
            this.m_encode = encode;
            LoadBlocks();
        }

        protected override string TransformBlock(byte[] block, int index, int count)
        {
            return m_encode.GetString(block, index, count);
        }

        protected override byte[] TransformBlock(string value)
        {
            return m_encode.GetBytes(value);
        }
    }

    public class FeedDB : DynamicBlockDB<Feed>
    {
        public FeedDB(string fileName) : base(fileName) { LoadBlocks(); }

        /// <summary>
        /// The contact is required here, unlike in ChatMessageDB, because its ID is written
        /// directly. After ID, time and type, a payload follows for only two types: the status text
        /// for USER_UPDATE_STATUS, or the picture bytes for USER_UPDATE_DP, which needs DP set. Any
        /// other type ends after the type byte.
        /// </summary>
        protected override byte[] TransformBlock(Feed value)
        {
            Serializer buf = new Serializer();

            buf.Add(value.Contact.ID);
            buf.Add(value.Time);
            buf.Add((byte)value.Type);

            if (value.Type == Notification.USER_UPDATE_STATUS)
                buf.Add(value.Status);
            else if (value.Type == Notification.USER_UPDATE_DP)
                buf.Add(value.DP.Data);

            return buf.ToArray();
        }

        protected override Feed TransformBlock(byte[] block, int index, int count)
        {
            Deserializer buf = new Deserializer(block, index, count);

            string name = null;
            if (!buf.Extract(ref name)) return null;

            // Unlike chat messages, a feed item whose contact is no longer listed is rejected with
            // null instead of getting a new Contact.
            Contact contact = DataStorage.FindContact(name);
            if (contact == null) return null;

            DateTime time = default(DateTime);
            if (!buf.Extract(ref time)) return null;

            byte type = 0;
            if (!buf.Extract(ref type) || !Enums<Notification>.IsDefined(type)) return null;

            string status = null;
            byte[] dpData = null;

            // The type-specific payload is read in the order the writer adds it; any other type
            // leaves both status and dpData null.
            Notification feedType = (Notification)type;
            if (feedType == Notification.USER_UPDATE_STATUS)
            {
                if (!buf.Extract(ref status)) return null;
            }
            else if (feedType == Notification.USER_UPDATE_DP)
            {
                if (!buf.Extract(ref dpData)) return null;
            }

            // A record with no picture payload gives a Feed with no ImageData.
            return new Feed(contact, time, feedType, status, dpData == null ? null : new ImageData(dpData));
        }
    }
}
