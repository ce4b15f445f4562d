/*
 * Shows one contact's conversation as a top-down scrolling column of chat bubbles, creating bubble
 * controls only as they are needed. m_all holds one entry per chat, oldest first. Entries below
 * index m_hiddenCount have no control in the panel. The rest are child controls in the same order.
 * PrepareConversation binds the panel to the contact's conversation, marks every entry hidden and
 * lets CheckHiddenItems render the newest batch. Scrolling up, the mouse wheel and resizing then
 * call CheckHiddenItems, which pulls in older batches through RenderItems, and CheckRenderedItems,
 * which re-fits visible bubbles to the current width. New chats arrive through conversation
 * callbacks and are appended at the bottom with their control built at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    // custom flow layout panel because we need some additional methods
    class ActiveChat : FlowLayoutPanel
    {
        /// <summary>
        /// The contact whose conversation is shown; set once in the constructor.
        /// </summary>
        internal readonly Contact Contact;
        /// <summary>
        /// Sent along with the next message by SendChat, then cleared once that send has been made.
        /// </summary>
        internal Attachment Attachment;
        internal string AttachmentText;
        internal string LastChatText;

        /// <summary>
        /// One entry per chat in conversation order, oldest first; an entry's Node is created the
        /// first time RenderItems reaches it.
        /// </summary>
        readonly List<ChatNode.NodeProperties> m_all;
        /// <summary>
        /// Count of leading m_all entries not in Controls; loops over shown bubbles run from the
        /// last index down to this one.
        /// </summary>
        int m_hiddenCount;
        /// <summary>
        /// The conversation whose chats m_all holds.
        /// </summary>
        Conversation m_conversation;
        /// <summary>
        /// Created on the first accepted resize and used as a one-shot 100 ms delay.
        /// </summary>
        Timer m_timer;
        /// <summary>
        /// Size at the last accepted resize, so a resize event with an unchanged size schedules no
        /// work.
        /// </summary>
        Size m_lastSize;       

        internal ActiveChat(Contact contact)
        {
            // reduced flickering on resize
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.Selectable |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);

            Contact = contact;
            Padding = new Padding(0);
            Dock = DockStyle.Fill;
            BackColor = Color.Transparent;
            AutoScroll = true;
            WrapContents = false;
            BorderStyle = BorderStyle.None;
            FlowDirection = FlowDirection.TopDown;

            m_all = new List<ChatNode.NodeProperties>();
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            // don't draw any background, we follow what's below us which is defined by the hoster
        }

        /// <summary>
        /// With a wallpaper set, the parent's cached drawing is copied in at the origin so the
        /// bubbles appear over the wallpaper; under any other parent no background is drawn.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Without a wallpaper only the base background is drawn, and the transparent back
            // color shows the parent.
            if (TabChat.ChatWallpaper == null)
            {
                base.OnPaintBackground(e);
                return;
            }

            var panel = Parent as PanelBackground;
            if (panel != null)
                e.Graphics.DrawImage(panel.GetDrawingCache(), 0, 0);
        }

        /// <summary>
        /// True when the entry's node overlaps r vertically; for example a node at Top 90 with
        /// Height 20 overlaps r at Y 0 with Height 100, since 90 &lt; 100 and 0 &lt; 110; an index
        /// past the end or an entry without a node gives false.
        /// </summary>
        bool IsVisible(int index, Rectangle r)
        {
            if (index >= m_all.Count)
                return false;

            var item = m_all[index].Node;
            if (item == null)
                return false;

            return item.Top < r.Y + r.Height && r.Y < item.Top + item.Height;
        }

        /// <summary>
        /// A width of 400 gives a limit of 372, never less than ChatNode.MIN_WIDTH; the zero height
        /// leaves bubble height unlimited.
        /// </summary>
        Size MaxNodeSize
        {
            get
            {
                return new Size(Math.Max(Width - 28, ChatNode.MIN_WIDTH), 0);
            }
        }

        /// <summary>
        /// Outgoing bubbles are pushed to the right through the left margin: panel width 400 and
        /// bubble width 200 give a left margin of 180; incoming bubbles sit 2 px from the left.
        /// </summary>
        void UpdateLocation(ChatNode.NodeProperties n)
        {
            n.Node.Margin = new Padding(
                n.Chat.Direction == ChatMessage.TypeDirection.OUT ? Width - n.Node.Width - 20 : 2,
                2,
                2,
                2);
        }

        /// <summary>
        /// Moves hidden entries into the panel, newest hidden first, until the added heights reach
        /// a quarter more than the panel height (Height 400 stops once 500 px are added) or nothing
        /// is hidden. The distance from the scroll bottom is saved first so the rows already in
        /// view do not jump.
        /// </summary>
        void RenderItems()
        {
            if (m_hiddenCount == 0)
                return;

            SuspendLayout();
            var nodeMaxSize = MaxNodeSize;
            var distanceFromBottom = 0;
            var vscroll = VerticalScroll;
            if (vscroll.Visible)
                distanceFromBottom = vscroll.Maximum - vscroll.Value;

            int height = 0;
            int heightMax = Height * 5 / 4; // 25% more

            while (m_hiddenCount > 0 && height < heightMax)
            {
                // Each older entry goes to child index 0, the top of the TopDown flow.
                var n = m_all[--m_hiddenCount];
                var item = n.Node;

                // The node and its entry are linked both ways the first time the entry is
                // rendered.
                if (item == null)
                {
                    n.Node = item = new ChatNode();
                    item.Properties = n;
                }

                // A node is re-laid out only when the width limit differs from the one it was last
                // sized for; InternalInvalidate forces this by clearing MaximumSize.
                if (item.MaximumSize != nodeMaxSize)
                {
                    item.MaximumSize = nodeMaxSize;
                    item.UpdateLayout();
                    UpdateLocation(n);
                }

                Controls.Add(item);
                Controls.SetChildIndex(item, 0);
                height += item.Height;
            }

            ResumeLayout();

            // Must run after ResumeLayout so Maximum already includes the new rows. The bottom is
            // Maximum - LargeChange + 1, and without a scroll bar there is nothing to set.
            if (vscroll.Visible)
                vscroll.Value = Math.Min(vscroll.Maximum - distanceFromBottom, vscroll.Maximum - vscroll.LargeChange + 1);
            PerformLayout();
        }

        /// <summary>
        /// The timer runs once per scheduling; nothing is done while the panel is detached from a
        /// parent.
        /// </summary>
        void m_timer_Tick(object sender, EventArgs e)
        {
            m_timer.Enabled = false;

            if (Parent != null)
            {
                CheckRenderedItems();
                Invalidate();
            }
        }

        /// <summary>
        /// Restarting the timer on each call means the re-fit runs 100 ms after the last of a burst
        /// of resize events.
        /// </summary>
        void CheckRenderedItemsDelay()
        {
            var timer = m_timer;
            if (timer == null)
            {
                m_timer = timer = new Timer();
                timer.Interval = 100;
                timer.Tick += m_timer_Tick;
            }

            timer.Enabled = false;
            timer.Enabled = true;
        }

        /// <summary>
        /// Walks the shown entries newest to oldest; only bubbles inside the client area get the
        /// current width limit and a fresh alignment, so off-screen bubbles keep their old size
        /// until a later check finds them in view.
        /// </summary>
        void CheckRenderedItems()
        {
            // operate only until the max nodes that have been rendered below

            SuspendLayout();

            var nodeMaxSize = MaxNodeSize;
            var r = ClientRectangle;

            var index = m_all.Count;
            while (--index >= m_hiddenCount)
            {
                if (IsVisible(index, r))
                {
                    var n = m_all[index];
                    if (n.Node.MaximumSize != nodeMaxSize)
                    {
                        n.Node.MaximumSize = nodeMaxSize;
                        n.Node.UpdateLayout();
                    }

                    UpdateLocation(n);
                }
            }

            ResumeLayout();
        }

        /// <summary>
        /// Renders another batch when there is no vertical scroll bar (the content is shorter than
        /// the panel) or when the oldest shown bubble or the one after it is in view, meaning the
        /// top has been reached. Returns true only when RenderItems ran.
        /// </summary>
        bool CheckHiddenItems()
        {
            var index = m_hiddenCount;
            if (index > 0)
            {
                if (!VerticalScroll.Visible)
                {
                    RenderItems();
                    return true;
                }

                var r = ClientRectangle;
                if (IsVisible(index, r) || IsVisible(index + 1, r))
                {
                    RenderItems();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An unchanged size, a zero dimension or a minimized form schedules nothing; otherwise the
        /// delayed rendered-item check is restarted.
        /// </summary>
        protected override void OnResize(EventArgs eventargs)
        {
            // when user is minimizing a containing form, this control get resized to zero-width
            // ignore resize in this case, let's wait until the contanining form restored to normal state

            var size = Size;
            if (size.Width > 0 && size.Height > 0)
            {
                var form = FindForm();
                if (form != null && form.WindowState != FormWindowState.Minimized)
                {
                    if (size != m_lastSize)
                    {
                        m_lastSize = size;
                        CheckRenderedItemsDelay();
                    }
                }
            }

            base.OnResize(eventargs);
        }

        /// <summary>
        /// Because of the short-circuit, scrolling down never calls CheckHiddenItems since the
        /// hidden rows lie above; scrolling up first tries to load older rows and only re-fits
        /// shown bubbles when none were loaded.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs e)
        {
            ChatNode.DiscardEdit(); // cancel editing while scrolling

            if (e.ScrollOrientation != ScrollOrientation.VerticalScroll)
            {
                base.OnScroll(e);
                return;
            }

            Win32Native.SuspendDrawing(this);

            var checkVisible = e.NewValue > e.OldValue || !CheckHiddenItems();
            base.OnScroll(e);

            Win32Native.ResumeDrawing(this);

            Invalidate();

            if (checkVisible)
                CheckRenderedItems();
        }

        /// <summary>
        /// A negative Delta scrolls down, so as in OnScroll only shown bubbles are re-fitted and
        /// older rows are not loaded.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            ChatNode.DiscardEdit(); // cancel editing while scrolling

            Win32Native.SuspendDrawing(this);

            var checkVisible = e.Delta < 0 || !CheckHiddenItems();
            base.OnMouseWheel(e);

            Win32Native.ResumeDrawing(this);

            Invalidate();

            if (checkVisible)
                CheckRenderedItems();
        }

        /// <summary>
        /// Must run before the panel is shown for a contact, since it installs the callbacks
        /// through which new chats, status changes and progress reach this panel.
        /// ChatMessage.OnProgress is static, so progress goes to the panel prepared last.
        /// </summary>
        internal void PrepareConversation()
        {
            Win32Native.SuspendDrawing(this);
            SuspendLayout();

            var conversation = Contact.GetConversation();
            // A closed conversation (a broadcast or a block closes it) comes back with new chat
            // objects, so the entries of the old one are dropped.
            if (conversation != m_conversation)
            {
                m_conversation = conversation;
                DisposeNodes();
                m_all.Clear();
            }
            // Entering first lets the contact's unread chats join the list shown below.
            Contact.EnterConversation();
            var chatList = conversation.GetList();

            // Only chats past those already held are appended: 10 held and 12 in the list adds
            // entries for the last 2.
            for (var i = m_all.Count; i < chatList.Count; i++)
                m_all.Add(new ChatNode.NodeProperties(chatList[i]));

            // Every entry becomes hidden and the panel is emptied; after Refresh there is no
            // scroll bar, so the closing CheckHiddenItems renders the newest batch.
            m_hiddenCount = m_all.Count;

            Controls.Clear();

            conversation.OnChatArrive = ChatArrive;
            conversation.OnChatStatusChange = ChatStatusChange;

            ChatMessage.OnProgress = ChatProgress;

            ResumeLayout();
            Win32Native.ResumeDrawing(this);

            Refresh();
            CheckHiddenItems();
        }

        /// <summary>
        /// Empties the stored conversation as well as this panel, then refreshes the chat list so
        /// it no longer shows the old messages.
        /// </summary>
        internal void Clear()
        {
            Contact.GetConversation().Clear();

            m_hiddenCount = 0;
            DisposeNodes();
            m_all.Clear();
            Controls.Clear();

            TabChat.Instance.RefreshListChat();
        }

        void DisposeNodes()
        {
            // The shared text box leaves its bubble first, so disposing the bubbles spares it.
            ChatNode.DiscardEdit();
            foreach (var n in m_all)
                if (n.Node != null)
                    n.Node.Dispose();
        }

        /// <summary>
        /// Deletes the chat from the conversation, then drops the first entry with the same
        /// MessageId and its node; CheckHiddenItems may then pull in older rows to fill the gap.
        /// </summary>
        internal void Remove(ChatMessage chat)
        {
            Contact.GetConversation().Remove(chat);
            TabChat.Instance.RefreshListChat();

            for (var i = 0; i < m_all.Count; i++)
            {
                var n = m_all[i];
                if (n.Chat.MessageId == chat.MessageId)
                {
                    m_all.RemoveAt(i);
                    if (n.Node != null)
                    {
                        ChatNode.DiscardEdit();
                        Controls.Remove(n.Node);
                        n.Node.Dispose();
                    }

                    CheckHiddenItems();
                    return;
                }
            }
        }

        /// <summary>
        /// Nothing is sent when there is neither text nor an attachment.
        /// </summary>
        internal void SendChat(string message)
        {
            if (!string.IsNullOrEmpty(message) || Attachment != null)
            {
                AddChatAndScrollToBottom(Contact.GetConversation().SendChat(message, Attachment));

                Attachment = null;
            }
        }

        /// <summary>
        /// Unlike RenderItems, the bubble is built and sized at once and the view is moved to the
        /// bottom so the new message is visible.
        /// </summary>
        void AddChatAndScrollToBottom(ChatMessage chat)
        {
            Win32Native.SuspendDrawing(this);
            SuspendLayout();

            var n = new ChatNode.NodeProperties(chat);
            m_all.Add(n);

            var item = new ChatNode();
            n.Node = item;
            item.Properties = n;
            item.MaximumSize = MaxNodeSize;
            item.UpdateLayout();
            UpdateLocation(n);
            
            // The last child is the bottom of the TopDown flow, where the newest message belongs.
            Controls.Add(item);
            
            ResumeLayout();
            if (VerticalScroll.Visible)
                VerticalScroll.Value = VerticalScroll.Maximum - VerticalScroll.LargeChange + 1;
            PerformLayout();
            Win32Native.ResumeDrawing(this);
            Refresh();
        }

        /// <summary>
        /// Invoke runs the call on the UI thread and blocks the calling thread until it finishes. A
        /// read notice goes back to the contact unless it is a POS server, then the chat list and
        /// the alert are updated.
        /// </summary>
        internal void ChatArrive(ChatMessage chat)
        {
            // may be called from non-UI thread

            if (InvokeRequired)
            {
                Invoke(new Action<ChatMessage>(ChatArrive), chat);
                return;
            }

            AddChatAndScrollToBottom(chat);

            // send an 'already arrive' notification as response if we are not in POS mode

            if (!Contact.IsServerPOS)
                new ChatStatus(Notification.CHAT_READ, chat.MessageId).TransmitTo(Contact);

            TabChat.Instance.RefreshListChat();
            TabChat.NotifySoundAndFlash(false);
        }

        /// <summary>
        /// Only outgoing chats carry a status to show; the search covers shown entries only, newest
        /// first, so a hidden entry is not touched.
        /// </summary>
        internal void ChatStatusChange(ChatMessage chat)
        {
            // may be called from non-UI thread

            if (chat.Direction != ChatMessage.TypeDirection.OUT)
                return;

            if (InvokeRequired)
            {
                Invoke(new Action<ChatMessage>(ChatStatusChange), chat);
                return;
            }

            var index = m_all.Count;
            while (--index >= m_hiddenCount)
            {
                var n = m_all[index];
                if (n.Chat.MessageId == chat.MessageId)
                {
                    if (n.Node != null)
                        n.Node.UpdateStatusNotification();

                    return;
                }
            }
        }

        /// <summary>
        /// Finds the shown bubble for an outgoing chat with an attachment, newest first, and lets
        /// it redraw its progress.
        /// </summary>
        void ChatProgress(ChatMessage chat)
        {
            // only for sender

            if (chat.Direction != ChatMessage.TypeDirection.OUT || chat.Attachment == null)
                return;

            if (InvokeRequired)
            {
                Invoke(new Action<ChatMessage>(ChatProgress), chat);
                return;
            }

            var index = m_all.Count;
            while (--index >= m_hiddenCount)
            {
                var n = m_all[index];
                if (n.Chat.MessageId == chat.MessageId)
                {
                    if (n.Node != null)
                        n.Node.UpdateProgress();

                    return;
                }
            }
        }

        /// <summary>
        /// Clearing MaximumSize makes every shown bubble differ from MaxNodeSize, so the next
        /// CheckRenderedItems or RenderItems lays it out again; with refresh set, that pass and a
        /// hidden-row check run at once.
        /// </summary>
        internal void InternalInvalidate(bool refresh)
        {
            var index = m_all.Count;
            while (--index >= m_hiddenCount)
            {
                var item = m_all[index].Node;
                if (item != null)
                    item.MaximumSize = Size.Empty;
            }

            if (refresh)
            {
                CheckRenderedItems();
                CheckHiddenItems();
                Invalidate();
            }
        }
    }
}
