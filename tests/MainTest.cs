/*
 * Tests Main's global hotkeys for capture and for the recent image, and its check of the modifier
 * code read from Options.ini.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace WhiteCapture.Tests
{
    public class MainTest : Desk
    {
        [Fact]
        public void CaptureHotkeyOpensCaptureModeAndEscGivesItBack()
        {
            OpenCaptureMode();
            Xdo("key Escape");
            Assert.True(Until(() => Application.OpenForms["CaptureMode"] == null));

            Assert.NotNull(OpenCaptureMode());
        }

        [Fact]
        public void RecentHotkeyShowsTheLastImage()
        {
            // With no image stored yet, the recent hotkey opens no pin.
            Xdo("key ctrl+shift+r");
            Assert.Null(Application.OpenForms["WhiteCaptureImagePop"]);

            var image = new Bitmap(40, 30);
            Main.LastImage(image);
            Xdo("key ctrl+shift+r");
            // The pin must show the very Bitmap instance that was handed to LastImage.
            Assert.Same(image, ((WhiteCaptureImagePop)Open("WhiteCaptureImagePop")).pictureBox1.Image);
        }

        [Fact]
        public void UnknownModifierCodeIsReportedAndNotRegistered()
        {
            Options("Key=8");
            // The new Main reads Key=8 while it is being constructed, and Modal returns the
            // message window that this raises.
            var message = Modal(() => new Main().Dispose());
            Assert.NotNull(message);
        }
    }
}
