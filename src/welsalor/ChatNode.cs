/*
 * Draws one chat message as a speech-balloon control holding an optional attachment image, wrapped
 * text and a timestamp, and, for outgoing messages, a status icon plus a resend icon after a
 * failed send. Setting Properties loads the attachment; UpdateLayout then measures the content,
 * places every sub-rectangle, builds the balloon outline and sets the control size. OnPaint and
 * the mouse handlers work from those rectangles, and nothing custom is painted until layout has
 * run. Fonts, icons, one context menu and one read-only TextBox are static and shared by every
 * node; the menu handlers find their node through the menu's SourceControl.
 * UpdateStatusNotification and UpdateProgress refresh the node as the message's status and
 * transfer progress change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ChatAPI;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using welsalor.Properties;

namespace welsalor
{
	public class ChatNode : Control
	{
		/// <summary>
		/// Four message font sizes; the FontSize setting is used as an index into this array, so it
		/// must stay between 0 and 3.
		/// </summary>
		private static Font[] m_fonts;
		
		private static Font m_timeFont;
		
		/// <summary>
		/// Extra left offset for incoming messages, whose balloon body is inset on the left where
		/// the tail sits.
		/// </summary>
		private const int BALLOON_DEPTH = 12;
		private const int BALLOON_MARGIN = 4;
		private const int ICON_WIDTH = 20;
		private const int ICON_HEIGHT = 20;
		/// <summary>
		/// Minimum content width; UpdateLayout adds ICON_WIDTH to the final width, so an empty
		/// message gives MIN_WIDTH (128 + 20 = 148).
		/// </summary>
		private const int TEXT_MIN_WIDTH = 128;
		internal const int MIN_WIDTH = 148;
		
		/// <summary>
		/// Status and button icons, scaled once to ICON_WIDTH by ICON_HEIGHT and shared by all
		/// nodes; m_iconHover is drawn under an icon as its hover backdrop.
		/// </summary>
		private static Image m_iSENT;
		private static Image m_iDELIVERED;
		private static Image m_iREAD;
		private static Image m_iSEND_FAIL;
		private static Image m_iPENDING;
		private static Image m_iResend;
		private static Image m_iconHover;
		private static ToolTip m_iconTooltip;
		
		/// <summary>
		/// Pairs a message with the node that shows it; Chat is fixed at construction, while Node
		/// can be assigned later.
		/// </summary>
		internal class NodeProperties {
			public readonly ChatMessage Chat;
			public ChatNode Node;
			
			public NodeProperties(ChatMessage chat) {
				this.Chat = chat;
			}
		}
		
		private NodeProperties m_prop;
		
		internal NodeProperties Properties {
			set {
				// Assigned first because HasAttachment reads m_prop.
				m_prop = value;
				if (HasAttachment)
				{
					try {
						// Any failure to load the file as a bitmap shows the generic document icon
						// instead.
						m_attachment = ImageUtil.LimitSize(new Bitmap(value.Chat.Attachment.FileName), 300);
					} catch {
						m_attachment = Resources.ic_doc;
					}
				}
			}
			get { return m_prop; }
		}
		
		private Image m_attachment = null;
		/// <summary>
		/// Created by UpdateProgress while a transfer is partway through, and disposed by
		/// RemoveProgress once the status is no longer pending.
		/// </summary>
		private ChatProgress m_progress = null;
		
		/// <summary>
		/// Client-coordinate boxes from UpdateLayout, shared by painting and hit testing; the
		/// status and resend boxes are reset to empty on each layout when they are not shown.
		/// </summary>
		private Rectangle m_recAttachment;
		private Rectangle m_recMessage;
		private Rectangle m_recTime;
		private Rectangle m_recIconStatus;
		private Rectangle m_recIconResend;
		/// <summary>
		/// Index into m_fonts, refreshed from the setting only when a layout has text, so painting
		/// and the editor use the same size that was measured.
		/// </summary>
		private int m_fontSize = 1;
		private bool m_delBtnHovered = false;
		private bool m_resendBtnHovered = false;
		
		/// <summary>
		/// Balloon outline from SetupBalloon, disposed and rebuilt on each layout.
		/// </summary>
		private GraphicsPath m_path;
		
		static ChatNode() {
			m_fonts = new Font[] {
				new Font("Segoe UI Emoji", 9.75f, FontStyle.Regular),
				new Font("Segoe UI Emoji", 11.25f, FontStyle.Regular),
				new Font("Segoe UI Emoji", 12f, FontStyle.Regular),
				new Font("Segoe UI Emoji", 12.75f, FontStyle.Regular)
			};
			
			m_timeFont = new Font("Segoe UI Emoji", 9f, FontStyle.Regular);
			
			m_iSENT		= ImageUtil.Resize(Resources.checklist, ICON_WIDTH, ICON_HEIGHT);
			m_iDELIVERED= ImageUtil.Resize(Resources.doublechecklist, ICON_WIDTH, ICON_HEIGHT);
			m_iREAD		= ImageUtil.Resize(Resources.doublechecklistblue, ICON_WIDTH, ICON_HEIGHT);
			m_iSEND_FAIL= ImageUtil.Resize(Resources.redcross, ICON_WIDTH, ICON_HEIGHT);
			m_iPENDING	= ImageUtil.Resize(Resources.hourglass, ICON_WIDTH, ICON_HEIGHT);
			m_iResend	= ImageUtil.Resize(Resources.resend, ICON_WIDTH, ICON_HEIGHT);
			m_iconHover = ImageUtil.Resize(Resources.button_bk, ICON_WIDTH, ICON_HEIGHT);
			
			
			// One context menu serves every node; Menu_Opening addresses the items by position, so
			// the order (copy, open file, show in folder, recall, remove one, remove all) must
			// stay as added here.
			ContextMenuStrip menu	= new ContextMenuStrip();
			ToolStripItemCollection items	= menu.Items;
			items.Add("Salin Pesan", null, MenuCopy_Click);
			items.Add("Buka File", null, MenuOpenFile_Click);
			items.Add("Buka Lokasi File", null, MenuViewFileinWindowsExplorer_Click);
			items.Add("Tarik Pesan", null, MenuCancel_Click);
			items.Add("Hapus Pesan", null, MenuRemoveSingle_Click);
			items.Add("Hapus Semua Pesan", null, MenuRemoveAll_Click);
			menu.Opening += Menu_Opening;
			m_menuChat = menu;
			
			// A single borderless read-only TextBox is laid over whichever node's message was
			// clicked so its text can be selected; losing focus or a wheel scroll detaches it
			// again.
			TextBox te = new TextBox();
			te.BorderStyle = BorderStyle.None;
			te.ReadOnly = true;
			te.Margin = Padding.Empty;
			te.Multiline = true;
			te.LostFocus += Te_LostFocus;
			te.MouseWheel += Te_MouseWheel;
			m_textEdit = te;
			
			m_iconTooltip = new ToolTip();
			m_iconTooltip.AutoPopDelay = 2000;
			m_iconTooltip.InitialDelay = 50;
			m_iconTooltip.ReshowDelay = 100;
		}
		
		public ChatNode() {
			SetStyle(
				ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | 
				ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer,
				true);
			// With the transparent styles set above, the corners outside the balloon path show the
			// parent's background.
			BackColor = Color.Transparent;
			MinimumSize = new Size(MIN_WIDTH, 28);
			ContextMenuStrip = m_menuChat;
		}
		
		public void UpdateLayout() {
			// MaximumSize.Width limits the wrap width for messages without an attachment, so the
			// owner must set MaximumSize before calling this.
			int cw = MaximumSize.Width;
			
			ChatMessage chat = m_prop.Chat;
			
			Size aSz = m_attachment == null ? Size.Empty : m_attachment.Size;
			// Content column width: at least TEXT_MIN_WIDTH, widened to the attachment and then to
			// the measured text; e.g. a 300 px image with text measuring 180 px gives 300.
			int textWidth = Math.Max(TEXT_MIN_WIDTH, aSz.Width);
			Size msgSz;
			if (!String.IsNullOrEmpty(chat.Message)) {
				m_fontSize = ChatAPI.DataStorage.Setting.FontSize;
				// Text wraps at the maximum width less one icon, or, with an attachment, at the
				// image width but never under 300.
				msgSz = TextRenderer.MeasureText(
					chat.Message,
					m_fonts[m_fontSize],
					new Size(m_attachment == null ? cw - ICON_WIDTH : Math.Max(aSz.Width, 300), Int32.MaxValue),
					TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
				
				if (msgSz.Width > textWidth)
					textWidth = msgSz.Width;
			} else
				msgSz = Size.Empty;
			
			bool isSender = chat.Direction == ChatMessage.TypeDirection.OUT;
			
			// Outgoing balloons carry their tail on the right, so content starts at the margin;
			// incoming ones start BALLOON_DEPTH further right to clear the left tail.
			int x = isSender ? BALLOON_MARGIN : BALLOON_MARGIN + BALLOON_DEPTH;
			int y = BALLOON_MARGIN;
			
			if (m_attachment != null) {
				// Incoming attachments are right-aligned in the column, outgoing ones
				// left-aligned; 3 px separate the image from the text below.
				m_recAttachment = new Rectangle(new Point(isSender ? x : x + textWidth - aSz.Width, y), aSz);
				y += aSz.Height + 3;
			}
			
			if (!String.IsNullOrEmpty(chat.Message)) {
				m_recMessage = new Rectangle(new Point(x, y), msgSz);
				y += msgSz.Height;
			}
			
			m_recIconStatus = Rectangle.Empty;
			m_recIconResend = Rectangle.Empty;
			
			// The time box is 104 wide and ends 1 px before the column edge; for outgoing messages
			// it moves left by the icons shown. E.g. x 4 and width 128 put a sent message's status
			// icon at 111 and the time box at 27 - 20 = 7, ending at 111.
			m_recTime = new Rectangle(x + textWidth - 105, y + 4, 104, 20);
			if (isSender) {
				m_recIconStatus = new Rectangle(x + textWidth - ICON_WIDTH - 1, y, ICON_WIDTH, ICON_HEIGHT);
				if (chat.Status == Notification.CHAT_SEND_FAIL) {
					m_recIconResend = new Rectangle(x + textWidth - ICON_WIDTH - ICON_WIDTH - 1, y, ICON_WIDTH, ICON_HEIGHT);
				}
				m_recTime.X -= m_recIconStatus.Width + m_recIconResend.Width;
			}
			
			// One icon width is added to the final size, and the 24 px covers the time row (4 px
			// offset plus 20 px height).
			textWidth += ICON_WIDTH;
			y += 24;
			// The outline is built from the same width and height the control is given, so it fits
			// the bounds.
			SetupBalloon(5, textWidth, y);
			Size = new Size(textWidth, y);
		}
		
		public void UpdateStatusNotification() {
			ChatMessage chat = m_prop.Chat;
			// A progress bar only exists while the message is pending.
			if (chat.Status != Notification.CHAT_PENDING)
				RemoveProgress();
			
			// A failed send adds the resend icon and changes the date text, so the whole node is
			// laid out and repainted; other status changes only repaint the status icon.
			if (chat.Status == Notification.CHAT_SEND_FAIL) {
				m_delBtnHovered = false;
				m_resendBtnHovered = false;
				UpdateLayout();
				Invalidate();
			} else if (!m_recIconStatus.IsEmpty)
				Invalidate(m_recIconStatus, false);
		}
		
		private void RemoveProgress() {
			if (m_progress != null) {
				// Disposing the child control also removes it from Controls.
				m_progress.Dispose();
				m_progress = null;
			}
		}
		
		public void UpdateProgress() {
			ChatMessage chat = m_prop.Chat;
			// The bar appears only strictly between 0 and max; on completion nothing changes here,
			// and removal waits for UpdateStatusNotification.
			if (chat.ProgressCurrent > 0 && chat.ProgressCurrent < chat.ProgressMax) {
				if (m_progress == null) {
					SuspendLayout();
					m_progress = new ChatProgress();
					
					Rectangle rc = m_recAttachment;
					// Centred over the attachment box, so layout must have placed one; a tenth of
					// the image width is left on each side, e.g. a 300 px image gives a 240 px
					// bar.
					int gap = rc.Width / 10;
					Controls.Add(m_progress);
					m_progress.SetBounds(	rc.X + gap, rc.Y + (rc.Height - m_progress.Height) / 2,
											rc.Width - gap - gap, m_progress.Height);
					ResumeLayout();
				}
				m_progress.SetProgress(chat.ProgressCurrent, chat.ProgressMax);
				Invalidate(m_progress.Bounds, true);
			}
		}
		
		/// <summary>
		/// Builds the outline in client coordinates with corners of the given radius and a square
		/// 10 px tail at the top right for outgoing messages or the top left for incoming ones; the
		/// right and bottom edges sit at w - 1 and h - 1 so the 1 px border stays inside the
		/// control.
		/// </summary>
		private void SetupBalloon(int radius, int w, int h) {
			if (m_path != null)
				m_path.Dispose();
			var path = m_path = new GraphicsPath();
			int diameter = radius * 2;
			Rectangle arc = new Rectangle(0, 0, diameter, diameter);
			if (m_prop.Chat.Direction == ChatMessage.TypeDirection.OUT) {
				path.AddArc(arc, 180f, 90f);
				
				path.AddLine(w - 1 - 10, 0, w - 1, 0);
				path.AddLine(w - 1 - 10, 10, w - 1 - 10, h - diameter);

				arc.X = w - diameter - 1 - 10;
				arc.Y = h - diameter - 1;
				path.AddArc(arc, 0f, 90f);
				
				arc.X = 0;
				path.AddArc(arc, 90f, 90f);
			} else {
				path.AddLine(0, 0, 10, 0);
				arc.X = w - diameter - 1;
				path.AddArc(arc, 270f, 90f);

				arc.Y = h - diameter - 1;
				path.AddArc(arc, 0f, 90f);
				
				arc.X = 10;
				path.AddArc(arc, 90f, 90f);
				path.AddLine(10, h - diameter, 10, 10);
			}
			path.CloseFigure();
		}
		
		protected override void OnPaint(PaintEventArgs e) {
			ChatMessage chat;
			// Until Properties is set and UpdateLayout has built the outline, only the default
			// background is painted.
			if (m_path == null || m_prop == null || (chat = m_prop.Chat) == null) {
				base.OnPaint(e);
				return;
			}
			
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.HighQuality;
			
			bool isSender;
			if (isSender = chat.Direction == ChatMessage.TypeDirection.OUT) {
				// Outgoing balloons use a vertical gradient from the theme colour to a darker
				// shade of it.
				Color themes = ChatAPI.DataStorage.Setting.Themes;
				using (LinearGradientBrush b = new LinearGradientBrush(
					ClientRectangle, themes, ImageUtil.Darker(themes, 30),
					LinearGradientMode.Vertical)) {

					g.FillPath(b, m_path);
				}
				g.DrawPath(m_borderOut, m_path);
			} else {
				using (LinearGradientBrush b = new LinearGradientBrush(
					ClientRectangle, Color.White, Color.Gainsboro,
					LinearGradientMode.Vertical)) {

					g.FillPath(b, m_path);
				}
				g.DrawPath(m_borderIn, m_path);
			}
			
			
			// Each part is drawn only where it meets the invalidated area, which keeps the small
			// Invalidate calls for icons and progress cheap.
			Rectangle cRect = e.ClipRectangle;
			
			if (m_attachment != null && cRect.IntersectsWith(m_recAttachment))
				g.DrawImage(m_attachment, m_recAttachment.X, m_recAttachment.Y);
			
			if (!String.IsNullOrEmpty(chat.Message) && cRect.IntersectsWith(m_recMessage))
				TextRenderer.DrawText(
					g, chat.Message, m_fonts[m_fontSize], m_recMessage,
					isSender ? Color.White : Color.Black,
					TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);

			if (cRect.IntersectsWith(m_recTime)) {
				TextRenderer.DrawText(
					g, Util.LocalFormatDate(chat.Time, isSender && chat.Status == Notification.CHAT_SEND_FAIL),
					m_timeFont, m_recTime,
					isSender ? Color.Silver : Color.DimGray,
					TextFormatFlags.Right);
			}

			if (isSender) {
				if (cRect.IntersectsWith(m_recIconStatus)) {
					// The hover backdrop goes under the icon, and only after a failed send, when
					// the icons act as buttons.
					if (m_delBtnHovered && chat.Status == Notification.CHAT_SEND_FAIL)
						g.DrawImage(m_iconHover, m_recIconStatus.X, m_recIconStatus.Y);
					g.DrawImage(GetStatusImage(chat.Status), m_recIconStatus.X, m_recIconStatus.Y);
				}
				// The resend box is empty unless the send failed, and an empty box never
				// intersects, so this is skipped otherwise.
				if (cRect.IntersectsWith(m_recIconResend)) {
					if (m_resendBtnHovered && chat.Status == Notification.CHAT_SEND_FAIL)
						g.DrawImage(m_iconHover, m_recIconResend.X, m_recIconResend.Y);
					g.DrawImage(m_iResend, m_recIconResend.X, m_recIconResend.Y);
				}
			}

		}
		
		/// <summary>
		/// Any status without its own case falls back to the pending icon.
		/// </summary>
		private static Image GetStatusImage(Notification status) {
			switch (status) {
				default:
				case Notification.CHAT_PENDING:
					return m_iPENDING;
					
				case Notification.CHAT_SENT:
					return m_iSENT;
					
				case Notification.CHAT_DELIVERED:
					return m_iDELIVERED;
					
				case Notification.CHAT_READ:
					return m_iREAD;
					
				case Notification.CHAT_SEND_FAIL:
					return m_iSEND_FAIL;
			}
		}
		
		private bool HasAttachment {
			// True only while the file still exists on disk, so a moved or deleted file gets no
			// image and no file menu items.
			get {
				var file = m_prop.Chat.Attachment;
				return file != null && !String.IsNullOrEmpty(file.FileName) && System.IO.File.Exists(file.FileName);
			}
		}
		
		private static ContextMenuStrip m_menuChat;
		private static TextBox m_textEdit;
		
		/// <summary>
		/// Detaches the shared editor from whichever node holds it; when it is already detached
		/// nothing happens.
		/// </summary>
		public static void DiscardEdit() {
			var editor = m_textEdit;
			if (editor.Parent != null)
				editor.Parent.Controls.Remove(editor);
		}
		
		private static ChatNode GetItem(Object sender) {
			// Finds the node a menu item was used on through the owning menu's SourceControl;
			// valid only for items of m_menuChat.
			return (ChatNode)((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
		}
		
		// Menu ketika klik kanan pada chat
		private static void MenuCopy_Click(Object sender, EventArgs e) {
			string msg = GetItem(sender).m_prop.Chat.Message;
			if (!String.IsNullOrEmpty(msg))
				Clipboard.SetText(msg.Replace("\n", "\r\n"));
		}
		
		private static void MenuCancel_Click(Object sender, EventArgs e) {
			ActiveChat conv = TabChat.Instance.ActiveTabChat;
			if (conv != null) {
				ChatMessage chat = GetItem(sender).m_prop.Chat;
				// A message already read cannot be recalled, so nothing is sent and it stays in
				// the conversation.
				if (chat.Status == Notification.CHAT_READ)
					Popup.Error("Pesan sudah dibaca/tidak dapat ditarik");
				else {
					// A message still in the send queue is taken out of it and needs no cancel
					// notice. Otherwise a network connection is required.
					if (!Network.Cancel(chat)) {
						if (!Network.IsOnline) {
							Popup.Error("Tidak ada koneksi jaringan");
							return;
						}
						new ChatStatus(Notification.CHAT_CANCEL, chat.MessageId).TransmitTo(chat.Contact);
					}
					// After either path, the message is removed from the active conversation.
					conv.Remove(chat);
				}
			}
		}
		
		private static void MenuRemoveSingle_Click(Object sender, EventArgs e) {
			// Acts on the active tab's conversation rather than one looked up from the node.
			ActiveChat conv = TabChat.Instance.ActiveTabChat;
			if (conv != null)
				conv.Remove(GetItem(sender).m_prop.Chat);
		}
		
		private static void MenuRemoveAll_Click(Object sender, EventArgs e) {
			ActiveChat conv = TabChat.Instance.ActiveTabChat;
			if (conv != null)
				conv.Clear();
		}
		
		private static void MenuOpenFile_Click(Object sender, EventArgs e) {
			ChatNode chat = GetItem(sender);
			if (chat.HasAttachment)
				OpenAttachment(chat);
		}
		
		private static void MenuViewFileinWindowsExplorer_Click(Object sender, EventArgs e) {
			ChatNode chat = GetItem(sender);
			// As in OpenAttachment, a system with no explorer.exe does nothing.
			if (chat.HasAttachment)
				try {
					// The /select switch opens the containing folder with the file highlighted;
					// the path is quoted so spaces survive.
					Process.Start("explorer.exe", "/select, \"" + chat.m_prop.Chat.Attachment.FileName + "\"");
				} catch {}
		}
		
		private static void OpenAttachment(ChatNode chat) {
			try {
				// Opens the file with its associated program; any failure is ignored.
				Process.Start(chat.m_prop.Chat.Attachment.FileName);
			} catch {}
		}
		
		private static void Te_MouseWheel(Object sender, MouseEventArgs e) {
			DiscardEdit();
		}
		
		private static void Te_LostFocus(Object sender, EventArgs e) {
			DiscardEdit();
		}
		
		/// <summary>
		/// Recall is enabled only for outgoing messages that are pending, sent or delivered,
		/// wherever the right-click landed. Over an attachment the menu shows the file items;
		/// elsewhere it shows copy.
		/// </summary>
		private static void Menu_Opening(Object sender, System.ComponentModel.CancelEventArgs e)
		{
			ChatNode chat = (ChatNode)((ContextMenuStrip)sender).SourceControl;
			// Mouse position in the node's own coordinates, for comparison with the attachment
			// box.
			Point pr = chat.PointToClient(Control.MousePosition);
			
			ToolStripItemCollection mi = m_menuChat.Items;
			
			ChatMessage chatm = chat.m_prop.Chat;
			// Item 3 is the recall entry handled by MenuCancel_Click.
			mi[3].Enabled = (chatm.Direction == ChatMessage.TypeDirection.OUT &&
			                (chatm.Status == Notification.CHAT_PENDING ||
			                chatm.Status == Notification.CHAT_SENT ||
			                chatm.Status == Notification.CHAT_DELIVERED));
			
			if (chat.HasAttachment) {
				Rectangle recAtt = chat.m_recAttachment;
				if (recAtt.Contains(pr)) {
					mi[0].Visible = false;
					mi[1].Visible = true;
					mi[2].Visible = true;
					
					return;
				}
			}
			
			mi[0].Visible = true;
			mi[1].Visible = false;
			mi[2].Visible = false;
		}
		
		protected override void OnMouseClick(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) {
				Point pr = e.Location;
				// A left click on the image opens the file.
				if (HasAttachment && m_recAttachment.Contains(pr)) {
					OpenAttachment(this);
					return;
				}
				
				Rectangle recMsg = m_recMessage;
				if (recMsg.Contains(pr)) {
					TextBox editor = m_textEdit;
					
					// If this node is already being edited, the editor keeps its text and
					// selection.
					if (editor.Parent == this)
						return;
					
					editor.SetBounds(recMsg.X, recMsg.Y, recMsg.Width - 1, recMsg.Height);
					// set theme
					editor.BackColor = m_prop.Chat.Direction == ChatMessage.TypeDirection.OUT ?
						ImageUtil.Darker(ChatAPI.DataStorage.Setting.Themes, 18) :
						Color.FromArgb(239, 239, 239);
					editor.ForeColor = m_prop.Chat.Direction == ChatMessage.TypeDirection.OUT ? Color.White : Color.Black;
					editor.Text = m_prop.Chat.Message;
					editor.Font = m_fonts[m_fontSize];
					
					Controls.Add(editor);
					return;
				} else {
					// The status and resend boxes act as delete and resend buttons only after a
					// failed outgoing send.
					if (m_prop.Chat.Direction == ChatMessage.TypeDirection.OUT &&
					    m_prop.Chat.Status == Notification.CHAT_SEND_FAIL) {
						if (m_recIconStatus.Contains(pr)) {
							ActiveChat conv = TabChat.Instance.ActiveTabChat;
							if (conv != null)
								conv.Remove(m_prop.Chat);
							return;
						} else if (m_recIconResend.Contains(pr)) {
							// The status is set to pending before the relayout, so the resend icon
							// is dropped and the status icon shows pending.
							m_prop.Chat.Status = Notification.CHAT_PENDING;
							
							m_prop.Chat.Contact.GetConversation().ResendChat(m_prop.Chat);
							
							m_delBtnHovered = false;
							m_resendBtnHovered = false;
							UpdateLayout();
							Invalidate();
						}
					}
				}
				
			}
			
			// Reached unless an early return handled the click; the resend branch also falls
			// through to here.
			base.OnMouseClick(e);
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			bool bdel = false;
			bool bres = false;
			
			Point pr = e.Location;
			
			if (m_prop != null && m_prop.Chat.Direction == ChatMessage.TypeDirection.OUT &&
			    m_prop.Chat.Status == Notification.CHAT_SEND_FAIL) {
				
				// A tooltip appears only on entering an icon, not on each move inside it, 21 px
				// above the icon for one second.
				if ((bdel = m_recIconStatus.Contains(pr)) && !m_delBtnHovered)
					m_iconTooltip.Show("Hapus Pesan", this, new Point(m_recIconStatus.X, m_recIconStatus.Y - 21), 1000);
				
				if ((bres = m_recIconResend.Contains(pr)) && !m_resendBtnHovered)
					m_iconTooltip.Show("Kirim Ulang", this, new Point(m_recIconResend.X, m_recIconResend.Y - 21), 1000);
			}
			
			// Both icons' hover states follow each move, so at most one of them is set.
			if (bdel != m_delBtnHovered) {
				m_delBtnHovered = bdel;
				Invalidate(m_recIconStatus);
			}
			if (bres != m_resendBtnHovered) {
				m_resendBtnHovered = bres;
				Invalidate(m_recIconResend);
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (m_delBtnHovered) {
				m_delBtnHovered = false;
				Invalidate(m_recIconStatus);
			} else if (m_resendBtnHovered) {
				m_resendBtnHovered = false;
				Invalidate(m_recIconResend);
			}
		}
		/// <summary>
		/// Border pens at alpha 32: a faint dark edge for incoming balloons and a faint light edge
		/// for outgoing ones.
		/// </summary>
		static Pen m_borderIn = new Pen(Color.FromArgb(32, Color.Black), 1f);
		static Pen m_borderOut = new Pen(Color.FromArgb(32, Color.White), 1f);
	}
}
