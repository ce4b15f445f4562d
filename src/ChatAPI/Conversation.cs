namespace ChatAPI
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// The chats with one contact, kept in the contact's folder.
    /// </summary>
    public class Conversation
    {
        /// <summary>
        /// The conversation on screen; chats and statuses for it go straight to it.
        /// </summary>
        public static Conversation CurrentConversation;

        public readonly Contact Parent;
        public Action<ChatMessage> OnChatArrive;
        public Action<ChatMessage> OnChatStatusChange;

        private readonly ChatMessageDB m_chats;

        public Conversation(Contact parent)
        {
            Parent = parent;
            string dir = DataStorage.GetContactDir(parent.ID);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            m_chats = new ChatMessageDB(Path.Combine(dir, "chat.fdt"));
        }

        /// <summary>
        /// Makes this the current conversation: the contact's unread chats join it and are
        /// answered CHAT_READ, and stored statuses of its chats are applied.
        /// </summary>
        public void Enter()
        {
            CurrentConversation = this;

            // Oldest first, so the chats join in the order they came.
            ChatMessageDB unread = DataStorage.UnprocessedIncomingChat;
            for (int i = 0; i < unread.Count; )
            {
                if (unread[i].Contact.ID != Parent.ID)
                {
                    i++;
                    continue;
                }

                ChatMessage chat = unread[i];
                unread.RemoveAt(i);
                m_chats.Add(chat);
                if (!Parent.IsServerPOS)
                    new ChatStatus(Notification.CHAT_READ, chat.MessageId).TransmitTo(Parent);
            }

            ChatStatusDB statuses = DataStorage.UnprocessedIncomingChatStatus;
            for (int i = 0; i < statuses.Count; )
            {
                if (UpdateStatus(statuses[i]))
                    statuses.RemoveAt(i);
                else
                    i++;
            }
        }

        public List<ChatMessage> GetList()
        {
            return m_chats.GetList();
        }

        public void Close()
        {
            if (CurrentConversation == this)
                CurrentConversation = null;
        }

        /// <summary>
        /// Stores a new outgoing chat, pending until it is sent.
        /// </summary>
        public ChatMessage AddChat(string message, Attachment attachment)
        {
            ChatMessage chat = new ChatMessage(Parent, ChatMessage.TypeChat.TEXT, (int)Util.UniqueId, message, attachment,
                                               DateTime.Now, Notification.CHAT_PENDING, ChatMessage.TypeDirection.OUT);
            m_chats.Add(chat);
            return chat;
        }

        public ChatMessage SendChat(string message, Attachment attachment)
        {
            ChatMessage chat = AddChat(message, attachment);
            DataStorage.UpdateRecentChat(chat);
            Transmit(chat);
            return chat;
        }

        public void ResendChat(ChatMessage chat)
        {
            UpdateStatus(new ChatStatus(Notification.CHAT_PENDING, chat.MessageId));
            Transmit(chat);
        }

        /// <summary>
        /// The attachment travels as its extension and its bytes.
        /// </summary>
        private void Transmit(ChatMessage chat)
        {
            NSerializer buf = new NSerializer(TypeHeader.CHAT);
            buf.Add(Parent.ID);
            buf.Add(chat.MessageId);
            buf.Add((byte)chat.Type);
            buf.Add(chat.Message);

            string file = chat.Attachment == null ? string.Empty : chat.Attachment.FileName;
            if (file.Length > 0 && File.Exists(file))
            {
                buf.Add(Path.GetExtension(file));
                buf.Add(File.ReadAllBytes(file));
            }
            else
            {
                buf.Add(string.Empty);
                buf.Add(Util.EmptyBytes);
            }

            Network.Enqueue(buf, 0, null, chat);
        }

        public void Remove(ChatMessage chat)
        {
            int index = m_chats.FindChatIndex(chat.MessageId);
            if (index >= 0)
                m_chats.RemoveAt(index);

            ChatMessage recent = DataStorage.GetRecentChat(Parent);
            if (recent != null && recent.MessageId == chat.MessageId)
                DataStorage.ClearRecentChat(Parent);
        }

        public void Clear()
        {
            while (m_chats.Count > 0)
                m_chats.RemoveAt(m_chats.Count - 1);
            DataStorage.ClearRecentChat(Parent);
        }

        /// <summary>
        /// An incoming chat while this conversation is on screen.
        /// </summary>
        internal void Receive(ChatMessage chat)
        {
            m_chats.Add(chat);
            if (OnChatArrive != null)
                OnChatArrive(chat);
        }

        /// <summary>
        /// False when no chat of this conversation has the status's message ID.
        /// </summary>
        private bool UpdateStatus(ChatStatus status)
        {
            int index = m_chats.FindChatIndex(status.MessageId);
            if (index < 0)
                return false;

            ChatMessage chat = m_chats[index];
            if (status.Status == Notification.CHAT_CANCEL)
            {
                m_chats.RemoveAt(index);
                return true;
            }

            chat.Status = status.Status;
            m_chats[index] = chat;
            if (OnChatStatusChange != null)
                OnChatStatusChange(chat);
            return true;
        }

        /// <summary>
        /// A status for the contact's chat goes to its conversation when that is on screen, else
        /// it waits for Enter; a canceled unread chat is dropped from the unread list.
        /// </summary>
        internal static void SetChatStatus(Contact contact, ChatStatus status)
        {
            Conversation current = CurrentConversation;
            if (current != null && current.Parent.ID == contact.ID && current.UpdateStatus(status))
                return;

            if (status.Status == Notification.CHAT_CANCEL)
                DataStorage.RemoveCanceledMessage(status.MessageId);
            else
                DataStorage.UnprocessedIncomingChatStatus.Add(status);
        }
    }
}
