/*
 * Tests the pinned image window WhiteCaptureImagePop: deleting pins, quick save and save-as under
 * different border options, the edit tools, the one-edit-at-a-time rule, and dropping the pin onto
 * the action bar. Each test pins a white 200x150 image through Main.LastImage, clicks menu items
 * by name through ImageTool, and checks the results by file signature, pixel colour or which forms
 * are open.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WhiteCapture.Tests
{
    public class ImagePopTest : Desk
    {
        // A white 200x150 image pinned as the recent-image hotkey pins it.
        private WhiteCaptureImagePop Pin()
        {
            var image = new Bitmap(200, 150);
            using (var g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
            }
            Main.LastImage(image);
            var pop = new WhiteCaptureImagePop(Main);
            pop.Show();
            Until(() => false, 300);
            return pop;
        }

        private static void Click(WhiteCaptureImagePop pop, string menu, string item = null)
        {
            // Items are looked up by their Name, so these strings must match the menu item names
            // exactly.
            var top = (ToolStripMenuItem)pop.ImageTool.Items[menu];
            (item == null ? top : top.DropDownItems[item]).PerformClick();
        }

        private static Point At(WhiteCaptureImagePop pop, int x, int y)
        {
            // Turns a point on the picture into screen coordinates, which Drag passes to xdotool.
            return pop.pictureBox1.PointToScreen(new Point(x, y));
        }

        private static int Rgb(WhiteCaptureImagePop pop, int x, int y)
        {
            // Masks off the alpha byte so the result compares directly with 0xRRGGBB values such
            // as 0xFF0000.
            return Pixel(pop.pictureBox1.Image, x, y).ToArgb() & 0xFFFFFF;
        }

        [Fact]
        public void DeleteThisOneThenAll()
        {
            // Three pins, so deleting one can be shown to leave the others open before the
            // all-images item closes the rest while Main stays open.
            var pops = new[] { Pin(), Pin(), Pin() };
            Click(pops[0], "삭제", "이이미지만ToolStripMenuItem");
            Assert.True(pops[0].IsDisposed);
            Assert.False(pops[1].IsDisposed);

            Click(pops[1], "삭제", "모든이미지ToolStripMenuItem");
            Assert.True(Until(() => Application.OpenForms["WhiteCaptureImagePop"] == null));
            Assert.NotNull(Application.OpenForms["Main"]);
        }

        [Fact]
        public void QuickSaveTakesTheNextNumberAsJpgWithItsBorder()
        {
            Options("nameFormat=4", "fileFormat=2", "thickness=3", "colorG=255");
            // An empty 1.jpg takes number 1, so the quick save must go on to 2.jpg.
            File.WriteAllText(Path.Combine(SaveDir, "1.jpg"), "");
            Click(Pin(), "save", "빠른저장ToolStripMenuItem");

            var file = Path.Combine(SaveDir, "2.jpg");
            Assert.Equal("jpg", Magic(file));
            using (var saved = new Bitmap(file))
            {
                // With thickness 3 and only green set, pixel (1,1) lies inside the border and the
                // centre (100,75) stays white. JPEG is lossy, so thresholds are used instead of
                // exact colours.
                var corner = saved.GetPixel(1, 1);
                Assert.True(corner.G > 200 && corner.R < 60 && corner.B < 60, corner.ToString());
                Assert.True(saved.GetPixel(100, 75).R > 240);
            }
            // A form named "check" is expected after the save.
            Assert.NotNull(Open("check"));
        }

        [Fact]
        public void QuickSaveToAnUnwritablePathSavesOnTheDesktop()
        {
            // Points savePath at a folder that does not exist. The save is expected to open a
            // modal window and to write a png under that fixed name in DesktopDir.
            Options("savePath=" + Path.Combine(SaveDir, "gone"));
            var pop = Pin();
            Assert.NotNull(Modal(() => Click(pop, "save", "빠른저장ToolStripMenuItem")));
            Assert.Equal("png", Magic(Path.Combine(DesktopDir, "저장_경로를_설정_해주세요.png")));
        }

        // 다른 이름으로 저장, answering the dialog with the file name.
        private static void SaveAs(WhiteCaptureImagePop pop, string file)
        {
            Modal(() => Click(pop, "save", "다른이름으로저장ToolStripMenuItem1"), dialog =>
            {
                // Sets the last control of exactly type ComboBox (subclasses excluded) to the file
                // name, then presses the dialog's accept button.
                dialog.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).Last().Text = file;
                ((Button)dialog.AcceptButton).PerformClick();
            });
        }

        [Fact]
        public void SaveAsWritesTheTypeOfTheChosenName()
        {
            Options("thickness=1", "colorB=255");
            var file = Path.Combine(SaveDir, "shot.bmp");
            SaveAs(Pin(), file);

            Assert.Equal("bmp", Magic(file));
            using (var saved = new Bitmap(file))
            {
                // A 1-pixel blue border makes pixel (0,0) exactly blue; BMP is lossless, so the
                // match can be exact.
                Assert.Equal(Color.Blue.ToArgb(), saved.GetPixel(0, 0).ToArgb());
            }
        }

        [Fact]
        public void SaveAsWithoutBorderSettingsSavesWithoutABorder()
        {
            // Empty thickness and colour values are expected to produce no border, so corner (0,0)
            // keeps the image's white.
            Options("thickness=", "colorR=", "colorG=", "colorB=");
            var file = Path.Combine(SaveDir, "shot.png");
            SaveAs(Pin(), file);

            using (var saved = new Bitmap(file))
            {
                Assert.Equal(Color.White.ToArgb(), saved.GetPixel(0, 0).ToArgb());
            }
        }

        [Fact]
        public void EditDrawsWithPenRectangleAndLine()
        {
            var pop = Pin();
            Click(pop, "Edit");
            var tools = Open("EditSelect");
            Assert.NotNull(Open("EditGuide"));

            // A left drag draws red at the midpoint (70,20), and a right drag along the same path
            // leaves it white again.
            Drag(1, At(pop, 20, 20), At(pop, 120, 20));
            Assert.Equal(0xFF0000, Rgb(pop, 70, 20));
            Drag(3, At(pop, 20, 20), At(pop, 120, 20));
            Assert.Equal(0xFFFFFF, Rgb(pop, 70, 20));

            ((Button)tools.Controls["shape"]).PerformClick();
            // With the shape tool, a left drag from (20,60) to (80,100) colours its centre
            // (50,80), so the shape is filled. A right drag colours the edge (120,80) but not the
            // centre (150,80), so only the outline is drawn.
            Drag(1, At(pop, 20, 60), At(pop, 80, 100));
            Assert.Equal(0xFF0000, Rgb(pop, 50, 80));
            Drag(3, At(pop, 120, 60), At(pop, 180, 100));
            Assert.Equal(0xFF0000, Rgb(pop, 120, 80));
            Assert.Equal(0xFFFFFF, Rgb(pop, 150, 80));

            ((Button)tools.Controls["line"]).PerformClick();
            Drag(1, At(pop, 20, 130), At(pop, 180, 130));
            Assert.Equal(0xFF0000, Rgb(pop, 100, 130));
        }

        [Fact]
        public void OneEditAtATimeUntilFinished()
        {
            var first = Pin();
            var second = Pin();
            Click(first, "Edit");
            // While the first pin is being edited, Edit on the second opens a modal window and
            // does not put the second pin into edit mode.
            Assert.NotNull(Modal(() => Click(second, "Edit")));
            Assert.False(second.isEdit);

            ((Button)Open("EditSelect").Controls["finish"]).PerformClick();
            // finish closes both EditSelect and EditGuide and clears the first pin's isEdit.
            Assert.True(Until(() => Application.OpenForms["EditSelect"] == null && Application.OpenForms["EditGuide"] == null));
            Assert.False(first.isEdit);
        }

        [Fact]
        public void DragOntoTheActionBar()
        {
            var pop = Pin();
            // A drop at (640,300) closes ActionSelect and leaves the pin open. A drop at (640,36)
            // writes one file to SaveDir, and a drop at (525,36) closes the pin.
            Drag(1, At(pop, 100, 75), new Point(640, 300));
            Assert.True(Until(() => Application.OpenForms["ActionSelect"] == null));
            Assert.False(pop.IsDisposed);

            Drag(1, At(pop, 100, 75), new Point(640, 36));
            Assert.True(Until(() => Saved().Length == 1));

            Drag(1, At(pop, 100, 75), new Point(525, 36));
            Assert.True(Until(() => pop.IsDisposed));
        }
    }
}
