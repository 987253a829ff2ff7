/*
 * Base fixture for UI tests that drive the real Main window on an X display. The constructor makes
 * fresh folders, rewrites Options.ini, copies the cursor file, then shows a red target form and
 * Main, so Main starts up with each test's own options. Tests send keys and mouse moves through
 * xdotool with Xdo and Drag, wait with Until while pumping the message loop, and check results
 * with Saved, Magic and Pixel. Test parallelization is turned off because every test shares the
 * one Options.ini, the screen and the clipboard.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using WhiteCapture;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WhiteCapture.Tests
{
    // The program reads Options.ini beside the exe that runs it: under the test host that is the host's folder.
    // Each test writes the shipped Options.ini there with its own changes, and Type11.cur, a red window to capture,
    // and a fresh savePath and desktop folder; Dispose puts everything back.
    public abstract class Desk : IDisposable
    {
        /// <summary>
        /// Static and shared by all tests, so whatever the last Options call wrote is what the next
        /// Main constructed reads.
        /// </summary>
        protected static readonly string Ini = Path.Combine(Application.StartupPath, "Options.ini");
        protected static readonly string CursorFile = Path.Combine(Application.StartupPath, "Type11.cur");
        /// <summary>
        /// A new folder per test, so Saved sees only files this test produced.
        /// </summary>
        protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "wc-save-" + Guid.NewGuid().ToString("N"));
        protected readonly string DesktopDir = Path.Combine(Path.GetTempPath(), "wc-desk-" + Guid.NewGuid().ToString("N"));
        protected readonly Main Main;
        protected readonly Form Target; // red, 300x200 at 100,100

        [DllImport("user32.dll")]
        protected static extern int SystemParametersInfo(int uAction, int uParam, out int lpvParam, int fuWinIni);

        /// <summary>
        /// Each option is a "key=value" line. The folders are made first because Options writes
        /// SaveDir into savePath, and Options runs before Main exists so Main reads these values
        /// when it starts.
        /// </summary>
        protected Desk(params string[] options)
        {
            Directory.CreateDirectory(SaveDir);
            Directory.CreateDirectory(DesktopDir);
            // XDG_DESKTOP_DIR is pointed at a per-test folder so that a save falling back to the
            // desktop lands somewhere the test can inspect and later delete.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", DesktopDir);
            Options(options);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Type11.cur"), CursorFile, true);
            Target = new Form { FormBorderStyle = FormBorderStyle.None, BackColor = Color.Red, StartPosition = FormStartPosition.Manual, Location = new Point(100, 100), ClientSize = new Size(300, 200), ShowInTaskbar = false };
            Target.Show();
            Clipboard.Clear();
            Main = new Main { StartPosition = FormStartPosition.Manual, Location = new Point(700, 20) };
            Main.Show();
            // The predicate never holds, so this is a 300 ms wait that keeps pumping messages
            // while both forms finish showing.
            Until(() => false, 300);
        }

        /// <summary>
        /// Always starts from the shipped file, so a later call drops the changes of an earlier
        /// one. A shipped line is replaced by the first change with the same key, meaning the text
        /// before its first '='. Changes whose key the shipped file lacks are dropped. Only a line
        /// exactly "savePath=." is pointed at SaveDir, so "savePath=" + some path passes through
        /// unchanged.
        /// </summary>
        protected void Options(params string[] changes)
        {
            var shipped = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Options.ini"));
            var lines = shipped.Select(l => changes.FirstOrDefault(c => c.Split('=')[0] == l.Split('=')[0]) ?? l)
                .Select(l => l == "savePath=." ? "savePath=" + SaveDir : l);
            File.WriteAllLines(Ini, lines);
        }

        public void Dispose()
        {
            // Releases both mouse buttons and ctrl, so a drag or key press cut short by a failed
            // test does not carry into the next one.
            Xdo("mouseup 1 mouseup 3 keyup ctrl");
            // Snapshot with ToList, because disposing a form removes it from OpenForms while the
            // loop is running.
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Dispose();
            }
            Until(() => false, 300); // the stand-in frees a destroyed window's hotkeys
            File.Delete(Ini);
            File.Delete(CursorFile);
            Directory.Delete(SaveDir, true);
            Directory.Delete(DesktopDir, true);
        }

        /// <summary>
        /// Checks done about every 20 ms and pumps messages in between. It returns true as soon as
        /// done holds, and false once more than ms milliseconds have passed. With () =&gt; false it
        /// is a pumped sleep that always returns false.
        /// </summary>
        protected static bool Until(Func<bool> done, int ms = 5000)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.ElapsedMilliseconds > ms)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        protected static Form Open(string name)
        {
            // Waits up to the default 5 s, and returns null if no form with that name appears.
            Until(() => Application.OpenForms[name] != null);
            return Application.OpenForms[name];
        }

        // Keys and the mouse as a user gives them, on the X display.
        protected static void Xdo(string args)
        {
            var xdotool = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false });
            // Pumps messages while xdotool runs so the app can react to the synthetic input, then
            // gives it another 300 ms to settle.
            while (!xdotool.HasExited)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Until(() => false, 300);
        }

        protected static void Drag(int button, Point from, Point to)
        {
            // Presses the button, stops at the midpoint, then at the target, pausing 0.2 s at each
            // so the app receives moves while the button is held. For example, (20,20) to (120,20)
            // passes (70,20).
            Xdo(string.Format("mousemove {1} {2} sleep 0.2 mousedown {0} mousemove {3} {4} sleep 0.2 mousemove {5} {6} sleep 0.2 mouseup {0}",
                button, from.X, from.Y, (from.X + to.X) / 2, (from.Y + to.Y) / 2, to.X, to.Y));
        }

        protected CaptureMode OpenCaptureMode()
        {
            Xdo("mousemove 640 700 key ctrl+shift+a");
            return (CaptureMode)Open("CaptureMode");
        }

        // Answers the modal window that the action opens (message box, file dialog) and returns it.
        protected static Form Modal(Action action, Action<Form> answer = null)
        {
            Form seen = null;
            // Forms already open are excluded, so only a modal window that the action itself opens
            // is answered.
            var open = Application.OpenForms.Cast<Form>().ToList();
            using (var timer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                // The timer ticks on the UI thread even while the action sits in a modal loop.
                // Only the first new modal window is answered, by default by closing it. If none
                // appears, the method returns null.
                timer.Tick += (s, e) =>
                {
                    var modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && !open.Contains(f));
                    if (modal != null && seen == null)
                    {
                        seen = modal;
                        (answer ?? (f => f.Close()))(modal);
                    }
                };
                timer.Start();
                action();
            }
            return seen;
        }

        protected string[] Saved()
        {
            return Directory.GetFiles(SaveDir).Select(Path.GetFileName).ToArray();
        }

        protected static string Magic(string file)
        {
            // Only the first two bytes are used: 0x89 gives png, FF D8 gives jpg, "BM" gives bmp,
            // and anything else gives "?".
            var head = File.ReadAllBytes(file).Take(2).ToArray();
            return head[0] == 0x89 ? "png" : head[0] == 0xFF && head[1] == 0xD8 ? "jpg" : head[0] == 'B' && head[1] == 'M' ? "bmp" : "?";
        }

        protected static Color Pixel(Image image, int x, int y)
        {
            return ((Bitmap)image).GetPixel(x, y);
        }
    }
}
