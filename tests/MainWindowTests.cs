/*
 * Checks that the activation form refuses to request a code without a number and to submit without
 * a code, reporting each refusal through Popup.Show.
 */
using welsalor;
using Xunit;

namespace Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void ActivationRefusesEmptyNumberAndEmptyCode()
        {
            using (var said = new Popups())
            using (var form = new ActivationForm())
            {
                form.Show();
                // The number box is still empty at this click.
                form.btnRequestCode.PerformClick();
                form.tbNumber.Text = "6281234567";
                form.btnSubmit.PerformClick();

                Assert.Equal(new[] { "Nomor HP harus diisi", "Kode aktivasi harus diisi" }, said);
                // Neither click reached the server, so the buttons were never disabled.
                Assert.True(form.btnRequestCode.Enabled && form.btnSubmit.Enabled);
            }
        }
    }
}
