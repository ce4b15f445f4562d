/*
 * A dialog that asks for an image, lets the user rotate it and choose a crop, and returns the
 * result as compressed bytes. On load, a missing picture or one under 200 px on either side closes
 * the dialog at once. The full-size picture is kept in m_originalImage, and SetImage shows a
 * scaled copy sized to fit the black panel. Rotation turns the full-size copy and fits it again.
 * Save compresses the cropped picture into Result and closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace welsalor
{
    public partial class CropPictureForm : Form
    {
        /// <summary>
        /// Set only by Save, together with DialogResult.OK; it stays null after Cancel or a
        /// rejected image.
        /// </summary>
        public byte[] Result;

        /// <summary>
        /// Full-size picture that rotation turns in place; disposed with the form.
        /// </summary>
        private Image m_originalImage;

        public CropPictureForm()
        {
            InitializeComponent();
            Icon = ImageUtil.DefaultIcon;
        }
        private void CropPicture_Load(object sender, EventArgs e)
        {
            var pic = ImageUtil.BrowseImage();
            if (pic == null || pic.Width < 200 || pic.Height < 200)
            {
                if(pic != null) MessageBox.Show("File terlalu kecil");
                pic?.Dispose();
                Close();
                return;
            }

            // Kept as a 32-bit copy: libgdiplus crashes rotating a 24-bit picture (a JPEG photo) in
            // place once it has been drawn.
            m_originalImage = new Bitmap(pic);
            pic.Dispose();

            SetImage();
        }

        private void SetImage()
        {
            var pic = m_originalImage;

            // A 1000x500 image (ratio 2) in the 828x524 panel (ratio about 1.58) is fitted to the
            // width as 828x414; a 500x1000 image (ratio 0.5) is fitted to the height as 262x524.
            double imageRatio = (double)pic.Width/pic.Height;
            double panelRatio = (double)panel1.Width/panel1.Height;
            Size size = imageRatio < panelRatio
                ? new Size((int) (panel1.Height*imageRatio), panel1.Height)
                : new Size(panel1.Width, (int) (panel1.Width/imageRatio));

            picCrop.Size = size;
            picCrop.Image = ImageUtil.Resize(pic, size.Width - 22, size.Height - 22);
        }

        private void btnRotateLeft_Click(object sender, EventArgs e)
        {
            m_originalImage.RotateFlip(RotateFlipType.Rotate270FlipNone);

            SetImage();
            // Rotation changes the crop control's size, so the picker is reset before the redraw.
            picCrop.ResetPicker();
            picCrop.Refresh();
        }

        private void btnRotateRight_Click(object sender, EventArgs e)
        {
            m_originalImage.RotateFlip(RotateFlipType.Rotate90FlipNone);

            SetImage();
            picCrop.ResetPicker();
            picCrop.Refresh();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Result = ImageUtil.Compress(picCrop.Save(), 480);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
