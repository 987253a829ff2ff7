using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace WhiteCapture.Tests
{
    public class CaptureModeTest : Desk
    {
        private static readonly Point From = new Point(150, 200), To = new Point(350, 280); // over the red window

        private static void AssertRed(Color color)
        {
            Assert.Equal(Color.Red.ToArgb() & 0xFFFFFF, color.ToArgb() & 0xFFFFFF);
        }

        [Fact]
        public void LeftDragPinsTheRegionUnderTheOverlay()
        {
            Options("Clip=1");
            OpenCaptureMode();
            Drag(1, From, To);

            var pop = (WhiteCaptureImagePop)Open("WhiteCaptureImagePop");
            Assert.Null(Application.OpenForms["CaptureMode"]);
            Assert.Equal(new Size(200, 80), pop.pictureBox1.Image.Size);
            AssertRed(Pixel(pop.pictureBox1.Image, 100, 40));
            Assert.Equal(new Size(200, 80), Main.lastImage.Size);
            Assert.True(Clipboard.ContainsImage());
        }

        [Fact]
        public void CursorComesFromTheProgramFolderWhateverTheWorkingFolder()
        {
            var workingFolder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = SaveDir;
            try
            {
                Assert.NotEqual(IntPtr.Zero, OpenCaptureMode().Cursor.Handle);
            }
            finally
            {
                Environment.CurrentDirectory = workingFolder;
            }
        }

        [Fact]
        public void RegionUnder15x15IsRefused()
        {
            OpenCaptureMode();
            Assert.NotNull(Modal(() => Drag(1, From, new Point(From.X + 10, From.Y + 30))));
            Assert.Null(Application.OpenForms["WhiteCaptureImagePop"]);
            Assert.Null(Main.lastImage);
        }

        [Fact]
        public void RightDragSavesTheNextNumberAsBmpWithItsBorder()
        {
            Options("nameFormat=4", "fileFormat=3", "thickness=2", "colorB=255");
            File.WriteAllText(Path.Combine(SaveDir, "1.bmp"), "");
            OpenCaptureMode();
            Drag(3, From, To);

            var file = Path.Combine(SaveDir, "2.bmp");
            Assert.True(Until(() => File.Exists(file)));
            Assert.Equal("bmp", Magic(file));
            using (var saved = new Bitmap(file))
            {
                Assert.Equal(Color.Blue.ToArgb(), saved.GetPixel(0, 0).ToArgb());
                AssertRed(saved.GetPixel(100, 40));
            }
            Assert.NotNull(Open("check"));
            Assert.Equal(new Size(200, 80), Main.lastImage.Size);
        }

        [Fact]
        public void RightDragNamesByTimeAsJpg()
        {
            Options("nameFormat=3", "fileFormat=2");
            OpenCaptureMode();
            Drag(3, From, To);

            Assert.True(Until(() => Saved().Length == 1));
            Assert.Matches(new Regex(@"^\d\d-\d\d-\d\d\.jpg$"), Saved()[0]);
            Assert.Equal("jpg", Magic(Path.Combine(SaveDir, Saved()[0])));
        }

        [Fact]
        public void OnlyClipCopiesWithoutSaving()
        {
            Options("OnlyClip=1");
            OpenCaptureMode();
            Drag(3, From, To);

            Assert.NotNull(Open("check"));
            Assert.Empty(Saved());
            Assert.True(Clipboard.ContainsImage());
        }

        [Fact]
        public void UnwritableSavePathSavesOnTheDesktop()
        {
            Options("savePath=" + Path.Combine(SaveDir, "gone"));
            OpenCaptureMode();
            Assert.NotNull(Modal(() => Drag(3, From, To)));

            Assert.Equal("png", Magic(Path.Combine(DesktopDir, "저장_경로를_설정_해주세요.png")));
        }

        [Fact]
        public void AKeySavesTheWholeScreenAndGivesTheHotkeysBack()
        {
            OpenCaptureMode();
            Xdo("key a");

            Assert.True(Until(() => Saved().Length == 1));
            using (var saved = new Bitmap(Path.Combine(SaveDir, Saved()[0])))
            {
                Assert.Equal(Screen.PrimaryScreen.Bounds.Size, saved.Size);
                AssertRed(saved.GetPixel(200, 200));
            }
            Assert.Equal(Screen.PrimaryScreen.Bounds.Size, Main.lastImage.Size);
            Assert.Null(Application.OpenForms["CaptureMode"]);
            Assert.NotNull(OpenCaptureMode());
        }

        [Fact]
        public void WKeyPinsTheWindowThatIsChosen()
        {
            OpenCaptureMode();
            Xdo("key w");
            Assert.NotNull(Open("WindowCap"));
            Xdo("mousemove 200 200");

            var pop = (WhiteCaptureImagePop)Open("WhiteCaptureImagePop");
            Assert.Equal(new Size(300, 200), pop.pictureBox1.Image.Size);
            AssertRed(Pixel(pop.pictureBox1.Image, 150, 100));
            Assert.Same(Main.lastImage, pop.pictureBox1.Image);
            Assert.Null(Application.OpenForms["WindowCap"]);
            Assert.NotNull(OpenCaptureMode());
        }

        [Fact]
        public void LiveOffFreezesTheScreenUntilEsc()
        {
            Options("live=0", "guide=0");
            var overlay = OpenCaptureMode();
            Assert.NotNull(Application.OpenForms["NoLive"]);
            Assert.Empty(overlay.Controls.OfType<PictureBox>());
            Xdo("key Escape");
            Assert.True(Until(() => Application.OpenForms["CaptureMode"] == null && Application.OpenForms["NoLive"] == null));

            OpenCaptureMode();
            Target.Hide();
            Drag(1, From, To);
            AssertRed(Pixel(((WhiteCaptureImagePop)Open("WhiteCaptureImagePop")).pictureBox1.Image, 100, 40));
            Assert.Null(Application.OpenForms["NoLive"]);
        }

        [Fact]
        public void CtrlSlowsTheMouseWhileHeld()
        {
            int speed, before;
            SystemParametersInfo(112, 0, out before, 0);
            OpenCaptureMode();
            Xdo("keydown ctrl");
            SystemParametersInfo(112, 0, out speed, 0);
            Assert.Equal(1, speed);
            Xdo("keyup ctrl");
            SystemParametersInfo(112, 0, out speed, 0);
            Assert.Equal(before, speed);
        }
    }
}
