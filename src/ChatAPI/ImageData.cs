/*
 * Holds encoded image bytes with a hash taken at construction. A decoded image and a clipped copy
 * are each built on first access and then cached.
 */
namespace ChatAPI
{
    using System.IO;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public class ImageData
    {
        private byte[] m_data;
        private Image m_image;
        private Image m_imageCircle;

        /// <summary>
        /// Zero when data is null, otherwise Crypto.hash of the bytes; contact sync sends it as the
        /// picture hash.
        /// </summary>
        public readonly int Hash;

        public ImageData(byte[] data)
        {
            m_data = data;
            if (data != null)
                Hash = Crypto.hash(data);
        }

        public ImageData(string fileName) : this(File.ReadAllBytes(fileName)) { }

        public Image Image
        {
            get
            {
                if (m_image == null)
                    m_image = ToImage(m_data);
                return m_image;
            }
        }

        public byte[] Data { get { return m_data; } }

        public Image ImageCircle
        {
            get
            {
                // Decodes a separate copy instead of reusing m_image, and disposes it once the
                // clipped bitmap is drawn.
                if (m_imageCircle == null)
                    using (Image image = ToImage(m_data))
                        m_imageCircle = ToCircleBitmap(image);
                return m_imageCircle;
            }
        }

        /// <summary>
        /// Clips to four 90-degree corner arcs, each 500 pixels across, joined by straight edges;
        /// the output keeps the source size. A 500x500 image gets a full circle, while 1000x1000
        /// gets a square with corners of radius 250.
        /// </summary>
        private static Image ToCircleBitmap(Image image)
        {
            int diameter = 500;
            Bitmap result = new Bitmap(image.Width, image.Height);

            GraphicsPath path = new GraphicsPath();
            path.AddArc(0, 0, diameter, diameter, 180f, 90f);
            path.AddArc(result.Width - diameter, 0, diameter, diameter, 270f, 90f);
            path.AddArc(result.Width - diameter, result.Height - diameter, diameter, diameter, 0f, 90f);
            path.AddArc(0, result.Height - diameter, diameter, diameter, 90f, 90f);

            using (Graphics g = Graphics.FromImage(result))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.SetClip(path);
                g.DrawImage(image, Point.Empty);
            }
            path.Dispose();

            return result;
        }

        private static Image ToImage(byte[] data)
        {
            // The stream is left open because Image.FromStream needs it for the image's lifetime.
            return Image.FromStream(new MemoryStream(data));
        }
    }
}
