using System;
using System.Drawing;
using System.Windows.Forms;

namespace welsalor
{
    /// <summary>
    /// Shows a picture centred, with a square picker over it. Dragging inside the picker moves
    /// it, dragging its corner handle sizes it; Save gives the picked part.
    /// </summary>
    public class PictureCrop : PictureBox
    {
        const int HANDLE_SIZE = 12;
        const int MIN_SIZE = 40;
        static readonly Brush m_shade = new SolidBrush(Color.FromArgb(140, Color.Black));

        /// <summary>
        /// In the picture's own pixels.
        /// </summary>
        Rectangle m_picker;
        Rectangle m_dragPicker;
        Point m_dragStart;
        bool m_moving;
        bool m_sizing;

        public PictureCrop()
        {
            SizeMode = PictureBoxSizeMode.CenterImage;
            DoubleBuffered = true;
        }

        /// <summary>
        /// A new picture starts with the picker reset.
        /// </summary>
        public new Image Image
        {
            get { return base.Image; }
            set
            {
                base.Image = value;
                ResetPicker();
            }
        }

        /// <summary>
        /// The largest square in the middle of the picture.
        /// </summary>
        public void ResetPicker()
        {
            var img = Image;
            int size = img == null ? 0 : Math.Min(img.Width, img.Height);
            m_picker = img == null ? Rectangle.Empty : new Rectangle((img.Width - size) / 2, (img.Height - size) / 2, size, size);
            Invalidate();
        }

        public Bitmap Save()
        {
            var bmp = new Bitmap(m_picker.Width, m_picker.Height);
            using (var g = Graphics.FromImage(bmp))
                g.DrawImage(Image, new Rectangle(0, 0, bmp.Width, bmp.Height), m_picker, GraphicsUnit.Pixel);
            return bmp;
        }

        /// <summary>
        /// Where the centred picture's top left corner is on the control.
        /// </summary>
        Point ImageOrigin
        {
            get { return new Point((Width - Image.Width) / 2, (Height - Image.Height) / 2); }
        }

        Rectangle ShownPicker
        {
            get
            {
                var r = m_picker;
                r.Offset(ImageOrigin);
                return r;
            }
        }

        static Rectangle HandleOf(Rectangle picker)
        {
            return new Rectangle(picker.Right - HANDLE_SIZE / 2, picker.Bottom - HANDLE_SIZE / 2, HANDLE_SIZE, HANDLE_SIZE);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (Image == null)
                return;

            var r = ShownPicker;
            m_sizing = HandleOf(r).Contains(e.Location);
            m_moving = !m_sizing && r.Contains(e.Location);
            m_dragStart = e.Location;
            m_dragPicker = m_picker;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Image == null)
                return;

            int dx = e.X - m_dragStart.X, dy = e.Y - m_dragStart.Y;
            int w = Image.Width, h = Image.Height;
            if (m_moving)
            {
                // The picker stays wholly on the picture.
                m_picker.X = Math.Max(0, Math.Min(w - m_picker.Width, m_dragPicker.X + dx));
                m_picker.Y = Math.Max(0, Math.Min(h - m_picker.Height, m_dragPicker.Y + dy));
                Invalidate();
            }
            else if (m_sizing)
            {
                // The larger of the two moves sets the side, from MIN_SIZE up to the picture's
                // edge.
                int size = Math.Max(MIN_SIZE, m_dragPicker.Width + Math.Max(dx, dy));
                size = Math.Min(size, Math.Min(w - m_picker.X, h - m_picker.Y));
                m_picker.Size = new Size(size, size);
                Invalidate();
            }
            else
            {
                var r = ShownPicker;
                Cursor = HandleOf(r).Contains(e.Location) ? Cursors.SizeNWSE : r.Contains(e.Location) ? Cursors.SizeAll : Cursors.Default;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            m_moving = m_sizing = false;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (Image == null)
                return;

            // Everything outside the picker is shaded.
            var g = pe.Graphics;
            var r = ShownPicker;
            using (var outside = new Region(new Rectangle(ImageOrigin, Image.Size)))
            {
                outside.Exclude(r);
                g.FillRegion(m_shade, outside);
            }
            g.DrawRectangle(Pens.White, r.X, r.Y, r.Width - 1, r.Height - 1);
            g.FillRectangle(Brushes.White, HandleOf(r));
        }
    }
}
