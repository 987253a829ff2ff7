using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace WhiteCapture
{
    public class CaptureMode : Form
    {
        /// <summary>
        /// A missing key yields the empty default, so every "== value" test fails and the else or
        /// fallback branch runs. Values are read into 255-character buffers.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key,
            string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Indices passed to GetDeviceCaps in getScalingFactor.
        /// </summary>
        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117,
            // http://pinvoke.net/default.aspx/gdi32/GetDeviceCaps.html

        }

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);


        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowRect(IntPtr hWnd, ref Rectangle rect);



        private Main main;
        public Bitmap bmp;
        public int mouseSpeed;
        public Bitmap ipop; //메인에서 쓸 사진을 자름
        private const int SPI_SETMOUSESPEED = 113;
        private const int SPI_GETMOUSESPEED = 112;


        [DllImport("user32.dll")]
        public static extern IntPtr LoadCursorFromFile(string fileName);

        [DllImport("user32.dll")]
        public static extern int SystemParametersInfo(int uAction,
            int uParam, out int lpvParam, int fuWinIni);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SystemParametersInfo(int action, int parameter1, int parameter2, int option);


        /// <summary>
        /// Closes leftover ActionSelect, NoLive and ActionGuide forms first. The loops run
        /// backwards because Dispose removes a form from OpenForms, and lower indices stay valid
        /// that way.
        /// </summary>
        public CaptureMode(Main _main) //참조해서 가져와서 쓰기  
        {
            try
            {
                for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
                {
                    if (Application.OpenForms[i].Name == "ActionSelect")
                    {
                        Application.OpenForms[i].Dispose();
                    }
                }
                for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
                {
                    if (Application.OpenForms[i].Name == "NoLive")
                    {
                        Application.OpenForms[i].Dispose();
                    }
                }
                for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
                {
                    if (Application.OpenForms[i].Name == "ActionGuide")
                    {
                        Application.OpenForms[i].Dispose();
                    }
                }
            }
            catch
            {
            }
            main = _main; //참조완료//
            InitializeComponent(); //기본 컴포넌트 설치(라벨-텍스트, 타이머, 사진박스-캡쳐미리보기

            var p = Screen.PrimaryScreen.Bounds;
            this.rect = new Rectangle(0, 0, 0, 0);

            //레이블 위치 조정
            label1.Width = p.Width;
            label1.Left = p.Left;

            //텍스트 조건 파일로 인한 조정
            var onlyClip = new StringBuilder(255);
            GetPrivateProfileString("SaveOpt", "OnlyClip", "", onlyClip, 255,
                Application.StartupPath + "\\Options.ini");
            // Only "1" switches the help text and guide image to the copy-only variant.
            if (onlyClip.ToString() == "1")
            {
                label1.Text =
                    "좌클릭 드래그: 캡처 | 우클릭 드래그: 캡처 영역 복사만 하기\nA키: 전체 화면 캡처 | W키: 선택 창 캡처\nCtrl을 누르는 동안엔 마우스 정밀 조정이 가능합니다.";
                pictureBox1.Image = Properties.Resources.capture2;
            }
            label1.Visible = false; //출력안할거지롱*


            //사진 위치 재조정
            pictureBox1.Left = 10;
            // 130 px above the primary screen's mid-height; at a height of 1080 that gives Top =
            // 410.
            pictureBox1.Top = Screen.PrimaryScreen.Bounds.Height / 2 - 130;




            // ESC, A and W are registered as global hotkeys on this form's handle, with ids 2, 4
            // and 5. WndProc dispatches on those ids.
            RegisterHotKey(this.Handle, 2, 0x0000, (uint)Keys.Escape);



            // The user's pointer speed is saved here. Ctrl sets a system-wide speed of 1, and this
            // value is written back on mouse up, ESC, A and Ctrl release.
            SystemParametersInfo(SPI_GETMOUSESPEED, 0, out mouseSpeed, 0);
            // Manual placement is required, or the Location set below would be ignored.
            StartPosition = FormStartPosition.Manual;

            //////////////////////////////////////////////////여기서 부터 다중 모니터 -> 하나의 화면으로 인식합니다. 이를 원해서 다중모니터 지원 점수를 깎음//////////////////////
            var totalSize = Rectangle.Empty;

            // The overlay covers the union of all screens. For example, 1920x1080 at (0,0) plus
            // 1280x1024 at (-1280,0) gives Location (-1280,0) and size 3200x1080. Starting from
            // Rectangle.Empty always adds (0,0) to the union.
            foreach (var item in Screen.AllScreens)
            {
                totalSize = Rectangle.Union(totalSize, item.Bounds);
            }

            allsize = new Size(totalSize.Width, totalSize.Height);
            Allpoint = new Point(totalSize.Left, totalSize.Top);

            ClientSize = allsize;
            Location = Allpoint;
            //////////////////////////////////////////////////다중 모니터 코드 끝//////////////////////////////////

            try
            {
                var path = Application.StartupPath;
                var live = new StringBuilder(255);
                GetPrivateProfileString("SaveOpt", "live", "", live, 255, path + "\\Options.ini");
                // Only the exact value "0" freezes the desktop: a snapshot of the whole union is
                // taken before the overlay shows. A missing or other value leaves the live screen
                // under the overlay.
                if (live.ToString() == "0")
                {
                    int bitsPerPixel = Screen.PrimaryScreen.BitsPerPixel;
                    var pixelFormat = PixelFormat.Format32bppRgb;

                    // Format choice: 16 bpp or less maps to RGB565, exactly 24 to 24 bpp, and
                    // everything else to 32 bpp.
                    if (bitsPerPixel <= 16)
                    {
                        pixelFormat = PixelFormat.Format16bppRgb565;
                    }

                    if (bitsPerPixel == 24)
                    {
                        pixelFormat = PixelFormat.Format24bppRgb;
                    }

                    var bmpSnapshot = new Bitmap(allsize.Width, allsize.Height, pixelFormat);
                    using (Graphics g = Graphics.FromImage(bmpSnapshot))
                    {
                        g.CopyFromScreen(Allpoint.X, Allpoint.Y, 0, 0, allsize);
                    }
                    bmp = bmpSnapshot;


                    new NoLive(this).Show();
                    bmpSnapshot.Dispose();
                    Application.OpenForms["NoLive"].Activate();
                }


            }
            catch
            {
                MessageBox.Show("인증,결제,저작권 관련 사진은 캡처가 되지 않습니다.\n관련된 창을 종료 후 다시 시도해주세요.\n\n증상이 계속된다면 support@mail.example으로 연락 부탁드립니다.");
                return;
            }


            Cursor = new Cursor(LoadCursorFromFile(Path.Combine(Application.StartupPath, "Type11.cur")));

            RegisterHotKey(this.Handle, 4, 0x0000, (uint)Keys.A);
            RegisterHotKey(this.Handle, 5, 0x0000, (uint)Keys.W);


            var guide = new StringBuilder(255);
            GetPrivateProfileString("SaveOpt", "guide", "", guide, 255, Application.StartupPath + "\\Options.ini");
            // Only "0" removes the guide image; it can also be removed by clicking it.
            if (guide.ToString() == "0")
            {
                pictureBox1.Dispose();
            }
        }


        #region variables

        private Size allsize = new Size(30, 30);



        private Point Allpoint = new Point(0, 0);

        /// <summary>
        /// True from MouseDown to MouseUp; MouseMove ignores the mouse otherwise.
        /// </summary>
        private bool isHold;

        /// <summary>
        /// Only rect.Location is used, as the drag anchor. startPos holds the normalised corner,
        /// and its size is filled in on MouseUp.
        /// </summary>
        private Rectangle rect;
        private Rectangle startPos;

        private int width;
        private int height;
        private Pen pen = new Pen(Color.Red, 1F);
        private Brush brush = new SolidBrush(Color.LavenderBlush);
        /// <summary>
        /// 0 routes to Snapshot (left drag) and 1 to SnapshotAndSave (right drag).
        /// </summary>
        private int immediate;
        public int tem = 1;



        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);
        #endregion

        private IContainer components;
        private Label label1;
        private System.Windows.Forms.Timer timer1;
        private PictureBox pictureBox1;

        /// <summary>
        /// The fill colour LavenderBlush is the form's TransparencyKey, so the filled inside of the
        /// selection becomes a see-through hole in the half-dimmed overlay. The fill is inset by
        /// one pixel so the 1 px outline drawn first stays visible.
        /// </summary>
        private void CaptureMode_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawRectangle(pen, startPos.X, startPos.Y, width, height);


            e.Graphics.FillRectangle(brush, startPos.X + 1, startPos.Y + 1, width - 1, height - 1);
        }

        private void CaptureMode_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Brings NoLive forward, then this overlay above it, so the overlay keeps key
                // input. When no NoLive form exists the indexer gives null, and the exception is
                // swallowed.
                Application.OpenForms["NoLive"].Activate();
                Activate();
            }
            catch
            {
            }

            
            // Right press turns the outline green at once. The red colour for a left drag is only
            // set on the first move.
            if (e.Button == MouseButtons.Right)
            {
                pen.Color = Color.Green;
                immediate = 1;
            }

            rect.Location = e.Location;
            isHold = true;
        }

        private void CaptureMode_MouseMove(object sender, MouseEventArgs e)
        {
            if (isHold)
            {
                if (e.Button == MouseButtons.Left)
                {
                    pen.Color = Color.Red;
                }

                if (e.Button == MouseButtons.Right)
                {
                    pen.Color = Color.Green;
                }


                // Selection normalisation: startPos holds the top-left corner, and width and
                // height are the absolute distances to the anchor. For example, anchor (100,50)
                // with the mouse at (40,80) gives startPos (40,50), width 60, height 30.
                if (e.Location.X < rect.Location.X)
                {
                    width = rect.Location.X - e.Location.X;
                    startPos.X = e.Location.X;
                }
                else if (e.Location.X >= rect.Location.X)
                {
                    width = e.Location.X - rect.Location.X;
                    startPos.X = rect.Location.X;
                }

                if (e.Location.Y < rect.Location.Y)
                {
                    height = rect.Location.Y - e.Location.Y;
                    startPos.Y = e.Location.Y;
                }
                else if (e.Location.Y >= rect.Location.Y)
                {
                    height = e.Location.Y - rect.Location.Y;
                    startPos.Y = rect.Location.Y;
                }
                Invalidate();
            }
        }



        private void CaptureMode_MouseUp(object sender, MouseEventArgs e)
        {
            // Restores the pointer speed in case Ctrl was still held when the button was released.
            SystemParametersInfo(SPI_SETMOUSESPEED, 0, mouseSpeed, 0);
            try
            {
                for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
                {
                    if (Application.OpenForms[i].Name == "Scope")
                    {
                        Application.OpenForms[i].Dispose();
                    }
                }
            }
            catch
            {
            }
            isHold = false;
            // Only now does startPos get its size. Snapshot and SnapshotAndSave read
            // startPos.Size, not width and height.
            startPos.Width = width;
            startPos.Height = height;

            // The button released decides the mode and overrides what MouseDown set. Any other
            // button keeps the previous value.
            if (e.Button == MouseButtons.Left)
            {
                immediate = 0;
            }

            if (e.Button == MouseButtons.Right)
            {
                immediate = 1;
            }

            try
            {
                var path = Application.StartupPath;

                var h1 = new StringBuilder(255);
                var h2 = new StringBuilder(255);
                var h3 = new StringBuilder(255);
                var h4 = new StringBuilder(255);

                // Reading and converting these keys comes before the capture. An exception here
                // goes to the outer catch, and no capture is taken.
                GetPrivateProfileString("SaveOpt", "finalKey", "", h2, 255, path + "\\Options.ini");
                GetPrivateProfileString("SaveOpt", "Key", "", h1, 255, path + "\\Options.ini");
                GetPrivateProfileString("SaveOpt", "finalRecentKey", "", h4, 255, path + "\\Options.ini");
                GetPrivateProfileString("SaveOpt", "recentKey", "", h3, 255, path + "\\Options.ini");
                var converter = new KeysConverter();
                var hot_key = (Keys)converter.ConvertFromString(h2.ToString());

                var hot_keyr3 = (Keys)converter.ConvertFromString(h4.ToString());

                // "Key" must be "0" to "7" to pick a modifier mask for id 0 on the main form. Any
                // other value, including a missing key, shows a message and leaves id 0
                // unregistered here, but the capture still goes ahead.
                if (h1.ToString() == "0")
                {
                    RegisterHotKey(this.main.Handle, 0, 0x0000, (uint)hot_key);
                }
                else if (h1.ToString() == "1")
                {
                    RegisterHotKey(this.main.Handle, 0, 0x0002, (uint)hot_key);
                }
                else if (h1.ToString() == "2")
                {
                    RegisterHotKey(this.main.Handle, 0, 0x0001, (uint)hot_key);
                }
                else if (h1.ToString() == "3")
                {
                    RegisterHotKey(this.main.Handle, 0, 0x0004, (uint)hot_key);
                }
                else if (h1.ToString() == "4")
                {
                    RegisterHotKey(this.main.Handle, 0, 0x0003, (uint)hot_key);
                }
                else if (h1.ToString() == "5")
                {
                    RegisterHotKey(this.main.Handle, 0, 0x0006, (uint)hot_key);
                }//핫키에 상관 함수를 파악해 핫키(finalkey)설정//
                else if (h1.ToString() == "6")
                {
                    RegisterHotKey(this.main.Handle, 0, 0x0005, (uint)hot_key);
                }
                else if (h1.ToString() == "7")
                {
                    RegisterHotKey(this.main.Handle, 0, 0x0007, (uint)hot_key);
                }
                else
                {
                    MessageBox.Show("err: Hotket does not exist (캡처하기 핫키가 설정 되어있지 않음.)\n혹은 설정파일 손상입니다. 재다운로드 해주세요.");
                }
                // Same mapping for id 1, using recentKey and finalRecentKey.
                if (h3.ToString() == "0")
                {
                    RegisterHotKey(this.main.Handle, 1, 0x0000, (uint)hot_keyr3);
                }
                else if (h3.ToString() == "1")
                {
                    RegisterHotKey(this.main.Handle, 1, 0x0002, (uint)hot_keyr3);
                }
                else if (h3.ToString() == "2")
                {
                    RegisterHotKey(this.main.Handle, 1, 0x0001, (uint)hot_keyr3);
                }
                else if (h3.ToString() == "3")
                {
                    RegisterHotKey(this.main.Handle, 1, 0x0004, (uint)hot_keyr3);
                }
                else if (h3.ToString() == "4")
                {
                    RegisterHotKey(this.main.Handle, 1, 0x0003, (uint)hot_keyr3);
                }
                else if (h3.ToString() == "5")
                {
                    RegisterHotKey(this.main.Handle, 1, 0x0006, (uint)hot_keyr3);
                }//핫키에 상관 함수를 파악해 핫키(rshitkey)설정//
                else if (h3.ToString() == "6")
                {
                    RegisterHotKey(this.main.Handle, 1, 0x0005, (uint)hot_keyr3);
                }
                else if (h3.ToString() == "7")
                {
                    RegisterHotKey(this.main.Handle, 1, 0x0007, (uint)hot_keyr3);
                }
                else
                {
                    MessageBox.Show("err: Hotkey does not exist (최근 캡처한 사진 띄우기 핫키가 설정 되어있지 않음.)\n혹은 설정파일 손상입니다. 재다운로드 해주세요.");
                }

                if (immediate == 0)
                {
                    Snapshot();
                }else if (immediate == 1)
                {
                    SnapshotAndSave();
                }
                else
                {
                    MessageBox.Show("오류: 우클릭인지 좌클릭인지 구분을 못하게써요 ㅠㅠ");
                }
                try
                {
                    Application.OpenForms["Nolive"].Dispose();
                }
                catch { }
            }
            catch
            {
                MessageBox.Show("설정파일이 손상되었습니다.\n재설치 부탁드립니다.");
            }//출력

           
        }

        /// <summary>
        /// Left-drag capture. The overlay is disposed and the windows below get a chance to repaint
        /// before the copy, so the dimmed overlay never appears in the image.
        /// </summary>
        public void Snapshot()
        {
            try
            {
                int bitsPerPixel = Screen.PrimaryScreen.BitsPerPixel;
                var pixelFormat = PixelFormat.Format32bppRgb;

                if (bitsPerPixel <= 16)
                {
                    pixelFormat = PixelFormat.Format16bppRgb565;
                }

                if (bitsPerPixel == 24)
                {
                    pixelFormat = PixelFormat.Format24bppRgb;
                }

                // A zero width or height makes this constructor throw ArgumentException before the
                // overlay is disposed. The catch below then returns silently, and the overlay
                // stays open for another drag.
                var bmpSnapshot = new Bitmap(startPos.Size.Width, startPos.Size.Height, pixelFormat);
                using (Graphics g = Graphics.FromImage(bmpSnapshot))
                {
                    Dispose();
                    WaitForRepaint(); //아래 창이 다시 그려진 뒤에 캡처
                    // The size check only runs after the overlay is gone. Selections narrower or
                    // shorter than 15 px are refused here, while SnapshotAndSave has no minimum.
                    if (width < 15 || height < 15)
                    {
                        MessageBox.Show("15x15 이하 크기의 사진은 즉시 저장(우클릭 드래그 캡처)만 지원합니다.");
                        try { Application.OpenForms["NoLive"].Dispose(); } catch { }
                        return;
                    }

                    var totalSize = Rectangle.Empty;

                    foreach (var item in Screen.AllScreens)
                    {
                        totalSize = Rectangle.Union(totalSize, item.Bounds);
                    }

                    var allsize = new Size(totalSize.Width, totalSize.Height);


                    g.CopyFromScreen(startPos.Left + GetSystemMetrics(76), startPos.Top + GetSystemMetrics(77), 0, 0,
                        startPos.Size);
                }
                bmp = bmpSnapshot; 
                main.LastImage(bmp); //캡쳐한 사진을 최근 사진에 담음
                try
                {
                    for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
                    {
                        if (Application.OpenForms[i].Name == "NoLive")
                        {
                            Application.OpenForms[i].Dispose();
                        }
                    }
                }
                catch
                {
                }
                new WhiteCaptureImagePop(this).Show(); //최근 사진 커스텀폼 출력진행



                var clip = new StringBuilder(255);
                GetPrivateProfileString("SaveOpt", "Clip", "", clip, 255,
                    Application.StartupPath + "\\Options.ini");
                if (clip.ToString() == "1")
                {
                    Clipboard.SetImage(bmp);
                }


            }
            catch (ArgumentException)
            {
                return;
            }
            catch (Win32Exception)
            {

                MessageBox.Show("인증,결제,저작권 관련 사진은 캡처가 되지 않습니다.\n관련된 창을 종료 후 다시 시도해주세요.\n\n증상이 계속된다면 support@mail.example으로 연락 부탁드립니다.\n\n(이 창은 엔터 키를 누르면 닫힙니다.");
            }
        }

        /// <summary>
        /// Right-drag capture, with no minimum size. OnlyClip "0" saves to disk (plus the clipboard
        /// when Clip is "1"). Any other value, including a missing key, only copies to the
        /// clipboard.
        /// </summary>
        public void SnapshotAndSave()
        {
            try
            {
                int bitsPerPixel = Screen.PrimaryScreen.BitsPerPixel;
                var pixelFormat = PixelFormat.Format32bppRgb;

                if (bitsPerPixel <= 16)
                {
                    pixelFormat = PixelFormat.Format16bppRgb565;
                }

                if (bitsPerPixel == 24)
                {
                    pixelFormat = PixelFormat.Format24bppRgb;
                }

                var bmpSnapshot = new Bitmap(startPos.Size.Width, startPos.Size.Height, pixelFormat);
                using (Graphics g = Graphics.FromImage(bmpSnapshot))
                {
                    Dispose();
                    WaitForRepaint(); //아래 창이 다시 그려진 뒤에 캡처

                    var totalSize = Rectangle.Empty;

                    foreach (var item in Screen.AllScreens)
                    {
                        totalSize = Rectangle.Union(totalSize, item.Bounds);
                    }

                    var allsize = new Size(totalSize.Width, totalSize.Height);
                    g.CopyFromScreen(startPos.Left + GetSystemMetrics(76), startPos.Top + GetSystemMetrics(77), 0, 0,
                        startPos.Size);
                } //사진 캡션//

                var onlyClip = new StringBuilder(255);
                GetPrivateProfileString("SaveOpt", "OnlyClip", "", onlyClip, 255,
                    Application.StartupPath + "\\Options.ini");
               
                if (onlyClip.ToString() == "0")
                {
                    SaveNow(bmpSnapshot);
                    var clip = new StringBuilder(255);
                    GetPrivateProfileString("SaveOpt", "Clip", "", clip, 255,
                        Application.StartupPath + "\\Options.ini");
                    if (clip.ToString() == "1")
                    {
                        Clipboard.SetImage(bmpSnapshot);
                    }//클립보드에 복사할 것인가 말 것인가
                }
                else
                {
                    Clipboard.SetImage(bmpSnapshot);
                    new check().Show();
                }//즉시 저장에서 바로 클립보드로 복사할 경우 재확인
                try
                {
                    for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
                    {
                        if (Application.OpenForms[i].Name == "NoLive")
                        {
                            Application.OpenForms[i].Dispose();
                        }
                    }
                }
                catch
                {
                }
                main.LastImage(bmpSnapshot); //최근 항목 목록에 즉시 저장으로 저장한 사진을 발송(캡쳐한 사진을)
                GC.Collect();
            }
            catch (ArgumentException)
            {
                return;
            }
            catch (Win32Exception)
            {
              
                MessageBox.Show("인증,결제,저작권 관련 사진은 캡처가 되지 않습니다.\n관련된 창을 종료 후 다시 시도해주세요.\n\n증상이 계속된다면 support@mail.example으로 연락 부탁드립니다.\n\n(이 창은 엔터 키를 누르면 닫힙니다.)");
            }
        }
        private static void SaveNow(Bitmap bmp)
        {
            //갱신된이미지를 가져옴
            try
            {
                var nameFormat = new StringBuilder(255);
                var savePath = new StringBuilder(255);
                var fileFormat = new StringBuilder(255);
                var sName = "Image_Err";
                var fileExt = ".png";
                var path = Application.StartupPath; //옵션값 맵핑하기

                GetPrivateProfileString("SaveOpt", "nameFormat", "", nameFormat, 255, path + "\\Options.ini");
                GetPrivateProfileString("SaveOpt", "savePath", "", savePath, 255, path + "\\Options.ini");
                GetPrivateProfileString("SaveOpt", "fileFormat", "", fileFormat, 255, path + "\\Options.ini"); //옵션값 가져오기

                // Names have one-second resolution. Two saves in the same second with the same
                // format produce the same path.
                if (nameFormat.ToString() == "1")
                {
                    sName = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
                }
                else if (nameFormat.ToString() == "2")
                {
                    sName = DateTime.Now.ToString("MM-dd-HH-mm-ss");
                }
                else if (nameFormat.ToString() == "3")
                {
                    sName = DateTime.Now.ToString("HH-mm-ss");
                }
                else
                {
                    sName = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
                }//이름 형식

                // Unknown or missing values fall back to PNG, both here and at the Save call
                // below, so extension and encoder always match.
                if (fileFormat.ToString() == "1")
                {
                    fileExt = ".png";
                }
                else if (fileFormat.ToString() == "2")
                {
                    fileExt = ".jpg";
                }
                else if (fileFormat.ToString() == "3")
                {
                    fileExt = ".bmp";
                }
                else
                {
                    fileExt = ".png";
                }


                var desktopDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                // With an empty savePath, Path.Combine returns just the file name, so the file
                // lands in the process's current directory.
                var fileLocation = Path.Combine(savePath.ToString(), sName + fileExt); //확장프로그램까지 포함한다+파일 이름

                if (nameFormat.ToString() == "4")
                {
                    var directory = new DirectoryInfo(savePath.ToString());
                    var files = directory.GetFiles("*", SearchOption.AllDirectories);
                    var counter = files.Length;
                    // Numbering scheme: with N files anywhere under savePath there are N+1
                    // candidates, "1" to "N+1". Only files directly in savePath can take a
                    // candidate name, so one candidate is always free. For example, 1.png, 2.png
                    // and notes.txt give N = 3; names 1 to 4 are tried and 3.png is chosen.
                    for (var i = 0; i <= counter; ++i)
                    {
                        var number = i + 1;
                        if (!File.Exists(Path.Combine(savePath.ToString(), number.ToString() + fileExt)))
                        {
                            {
                                fileLocation = Path.Combine(savePath.ToString(), number.ToString() + fileExt);
                                break;
                            }
                        }
                    }
                }

                // Borders are drawn on a copy, so the caller's bitmap stays unchanged for the
                // clipboard and for LastImage.
                var DrawArea = new Bitmap(bmp);

                var thickness = new StringBuilder(255);
                GetPrivateProfileString("Teduri", "thickness", "", thickness, 255,
                    Application.StartupPath + "\\Options.ini");

                var tedR = new StringBuilder(255);
                var tedG = new StringBuilder(255);
                var tedB = new StringBuilder(255);

                GetPrivateProfileString("Teduri", "colorR", "", tedR, 255,
                    Application.StartupPath + "\\Options.ini");
                GetPrivateProfileString("Teduri", "colorG", "", tedG, 255,
                    Application.StartupPath + "\\Options.ini");
                GetPrivateProfileString("Teduri", "colorB", "", tedB, 255,
                    Application.StartupPath + "\\Options.ini");

                int.TryParse(tedR.ToString(), out var red); // 비었거나 숫자가 아닌 값은 0: 두께가 0이면 테두리 없음
                int.TryParse(tedG.ToString(), out var green);
                int.TryParse(tedB.ToString(), out var blue);

                // The pen is centred on the image edge, so half its width falls outside the
                // bitmap. Doubling the width leaves roughly the configured thickness inside;
                // thickness 3 gives a 6 px pen and about 3 visible pixels. A colour component
                // outside 0–255 makes Color.FromArgb throw, which leads to the desktop fallback
                // below.
                if (int.TryParse(thickness.ToString(), out var borderThickness) && borderThickness != 0)
                {
                    using (Graphics g = Graphics.FromImage(DrawArea))
                    using (var borderPen = new Pen(Color.FromArgb(red, green, blue),
                        borderThickness * 2f))
                    g.DrawRectangle(borderPen, 0, 0, DrawArea.Width, DrawArea.Height);
                }

                if (fileFormat.ToString() == "1")
                {
                    DrawArea.Save(fileLocation, ImageFormat.Png);
                }
                else if (fileFormat.ToString() == "2")
                {
                    DrawArea.Save(fileLocation, ImageFormat.Jpeg);
                }
                else if (fileFormat.ToString() == "3")
                {
                    DrawArea.Save(fileLocation, ImageFormat.Bmp);
                }
                else
                {
                    DrawArea.Save(fileLocation, ImageFormat.Png);
                }
                DrawArea.Dispose();


                new check().Show();
            }
            catch
            {
                MessageBox.Show("저장 경로가 이동 되었거나 삭제 됐습니다.\n설정에서 경로를 다시 지정 해주세요.\n\n이미지는 바탕화면에 저장해두겠습니다. :)");
                var desktopDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                bmp.Save(Path.Combine(desktopDir, "저장_경로를_설정_해주세요.png"));
            }
        }

        protected override void WndProc(ref Message m)
        {
            // ESC (id 2) restores the pointer speed, closes Scope and NoLive, registers the main
            // form's hotkeys 0 and 1 again from the ini, and disposes the overlay.
            if (m.Msg == 0x0312) // WM_HOTKEY 
            {
                if (m.WParam == (IntPtr)2) // ESC 
                    {
                    SystemParametersInfo(SPI_SETMOUSESPEED, 0, mouseSpeed, 0);
                    try
                    {
                        for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
                        {
                            if (Application.OpenForms[i].Name == "Scope")
                            {
                                Application.OpenForms[i].Dispose();
                            }
                            if (Application.OpenForms[i].Name == "NoLive")
                            {
                                Application.OpenForms[i].Dispose();
                            }
                        }
                    }
                    catch
                    {
                    }
                    var path = Application.StartupPath;

                    var str1 = new StringBuilder(255);
                    var str2 = new StringBuilder(255);
                    var str3 = new StringBuilder(255);
                    var str4 = new StringBuilder(255);

                    GetPrivateProfileString("SaveOpt", "finalKey", "", str2, 255, path + "\\Options.ini");
                    GetPrivateProfileString("SaveOpt", "Key", "", str1, 255, path + "\\Options.ini");
                    GetPrivateProfileString("SaveOpt", "finalRecentKey", "", str4, 255, path + "\\Options.ini");
                    GetPrivateProfileString("SaveOpt", "recentKey", "", str3, 255, path + "\\Options.ini");
                    var converter = new KeysConverter();
                    Keys hot_key = (Keys)converter.ConvertFromString(str2.ToString());
                    Keys hot_keyr3 = (Keys)converter.ConvertFromString(str4.ToString());
                    if (str1.ToString() == "0")
                    {
                        RegisterHotKey(this.main.Handle, 0, 0x0000, (uint)hot_key);
                    }
                    else if (str1.ToString() == "1")
                    {
                        RegisterHotKey(this.main.Handle, 0, 0x0002, (uint)hot_key);
                    }
                    else if (str1.ToString() == "2")
                    {
                        RegisterHotKey(this.main.Handle, 0, 0x0001, (uint)hot_key);
                    }
                    else if (str1.ToString() == "3")
                    {
                        RegisterHotKey(this.main.Handle, 0, 0x0004, (uint)hot_key);
                    }
                    else if (str1.ToString() == "4")
                    {
                        RegisterHotKey(this.main.Handle, 0, 0x0003, (uint)hot_key);
                    }
                    else if (str1.ToString() == "5")
                    {
                        RegisterHotKey(this.main.Handle, 0, 0x0006, (uint)hot_key);
                    }//핫키에 상관 함수를 파악해 핫키(finalkey)설정//
                    else if (str1.ToString() == "6")
                    {
                        RegisterHotKey(this.main.Handle, 0, 0x0005, (uint)hot_key);
                    }
                    else if (str1.ToString() == "7")
                    {
                        RegisterHotKey(this.main.Handle, 0, 0x0007, (uint)hot_key);
                    }
                    else
                    {
                        MessageBox.Show("err");
                    }
                    if (str3.ToString() == "0")
                    {
                        RegisterHotKey(this.main.Handle, 1, 0x0000, (uint)hot_keyr3);
                    }
                    else if (str3.ToString() == "1")
                    {
                        RegisterHotKey(this.main.Handle, 1, 0x0002, (uint)hot_keyr3);
                    }
                    else if (str3.ToString() == "2")
                    {
                        RegisterHotKey(this.main.Handle, 1, 0x0001, (uint)hot_keyr3);
                    }
                    else if (str3.ToString() == "3")
                    {
                        RegisterHotKey(this.main.Handle, 1, 0x0004, (uint)hot_keyr3);
                    }
                    else if (str3.ToString() == "4")
                    {
                        RegisterHotKey(this.main.Handle, 1, 0x0003, (uint)hot_keyr3);
                    }
                    else if (str3.ToString() == "5")
                    {
                        RegisterHotKey(this.main.Handle, 1, 0x0006, (uint)hot_keyr3);
                    }//핫키에 상관 함수를 파악해 핫키(rshitkey)설정//
                    else if (str3.ToString() == "6")
                    {
                        RegisterHotKey(this.main.Handle, 1, 0x0005, (uint)hot_keyr3);
                    }
                    else if (str3.ToString() == "7")
                    {
                        RegisterHotKey(this.main.Handle, 1, 0x0007, (uint)hot_keyr3);
                    }
                    else
                    {
                        MessageBox.Show("err");
                    }
                    try
                    {
                        for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
                        {
                            if (Application.OpenForms[i].Name == "NoLive")
                            {
                                Application.OpenForms[i].Dispose();
                            }
                        }
                    }
                    catch
                    {
                    }
                    Dispose();
                    GC.Collect();
                    }

                else if (m.WParam == (IntPtr)4) //a키 입력시, 전화면(모니터) 캡쳐
                    {

                    try
                    {
                        // The overlay is made invisible and hidden before the copy. Only the
                        // primary screen, starting at (0,0), is captured, not the full union.
                        Opacity = 0.0;
                        Hide();
                        WaitForRepaint(); //아래 창이 다시 그려진 뒤에 캡처
                        int bitsPerPixel = Screen.PrimaryScreen.BitsPerPixel;
                        var pixelFormat = PixelFormat.Format32bppRgb;

                        if (bitsPerPixel <= 16)
                        {
                            pixelFormat = PixelFormat.Format16bppRgb565;
                        }

                        if (bitsPerPixel == 24)
                        {
                            pixelFormat = PixelFormat.Format24bppRgb;
                        }

                        var bmpSnapshot = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height, pixelFormat);
                        using (Graphics g = Graphics.FromImage(bmpSnapshot))
                        {
                            g.CopyFromScreen(0, 0, 0, 0, new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height));
                        }
                        bmp = bmpSnapshot;
                        main.LastImage(bmp); //캡쳐한 사진을 최근 사진에 담음
                        try
                        {
                            for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
                            {
                                if (Application.OpenForms[i].Name == "NoLive")
                                {
                                    Application.OpenForms[i].Dispose();
                                }
                            }
                        }
                        catch
                        {
                        }
                        var clip = new StringBuilder(255);
                        GetPrivateProfileString("SaveOpt", "Clip", "", clip, 255,
                            Application.StartupPath + "\\Options.ini");
                        if (clip.ToString() == "1")
                        {
                            Clipboard.SetImage(bmp);
                        }

                        // The A key always saves to disk, whatever OnlyClip is set to.
                        SaveNow(bmpSnapshot);

                        SystemParametersInfo(SPI_SETMOUSESPEED, 0, mouseSpeed, 0);
                        try
                        {
                            for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
                            {
                                if (Application.OpenForms[i].Name == "Scope")
                                {
                                    Application.OpenForms[i].Dispose();
                                }
                                if (Application.OpenForms[i].Name == "NoLive")
                                {
                                    Application.OpenForms[i].Dispose();
                                }
                            }
                        }
                        catch
                        {
                        }
                        var path = Application.StartupPath;

                        var str1 = new StringBuilder(255);
                        var str2 = new StringBuilder(255);
                        var str3 = new StringBuilder(255);
                        var str4 = new StringBuilder(255);

                        GetPrivateProfileString("SaveOpt", "finalKey", "", str2, 255, path + "\\Options.ini");
                        GetPrivateProfileString("SaveOpt", "Key", "", str1, 255, path + "\\Options.ini");
                        GetPrivateProfileString("SaveOpt", "finalRecentKey", "", str4, 255, path + "\\Options.ini");
                        GetPrivateProfileString("SaveOpt", "recentKey", "", str3, 255, path + "\\Options.ini");
                        var converter = new KeysConverter();
                        Keys hot_key = (Keys)converter.ConvertFromString(str2.ToString());
                        Keys hot_keyr3 = (Keys)converter.ConvertFromString(str4.ToString());
                        if (str1.ToString() == "0")
                        {
                            RegisterHotKey(this.main.Handle, 0, 0x0000, (uint)hot_key);
                        }
                        else if (str1.ToString() == "1")
                        {
                            RegisterHotKey(this.main.Handle, 0, 0x0002, (uint)hot_key);
                        }
                        else if (str1.ToString() == "2")
                        {
                            RegisterHotKey(this.main.Handle, 0, 0x0001, (uint)hot_key);
                        }
                        else if (str1.ToString() == "3")
                        {
                            RegisterHotKey(this.main.Handle, 0, 0x0004, (uint)hot_key);
                        }
                        else if (str1.ToString() == "4")
                        {
                            RegisterHotKey(this.main.Handle, 0, 0x0003, (uint)hot_key);
                        }
                        else if (str1.ToString() == "5")
                        {
                            RegisterHotKey(this.main.Handle, 0, 0x0006, (uint)hot_key);
                        }//핫키에 상관 함수를 파악해 핫키(finalkey)설정//
                        else if (str1.ToString() == "6")
                        {
                            RegisterHotKey(this.main.Handle, 0, 0x0005, (uint)hot_key);
                        }
                        else if (str1.ToString() == "7")
                        {
                            RegisterHotKey(this.main.Handle, 0, 0x0007, (uint)hot_key);
                        }
                        else
                        {
                            MessageBox.Show("err");
                        }
                        if (str3.ToString() == "0")
                        {
                            RegisterHotKey(this.main.Handle, 1, 0x0000, (uint)hot_keyr3);
                        }
                        else if (str3.ToString() == "1")
                        {
                            RegisterHotKey(this.main.Handle, 1, 0x0002, (uint)hot_keyr3);
                        }
                        else if (str3.ToString() == "2")
                        {
                            RegisterHotKey(this.main.Handle, 1, 0x0001, (uint)hot_keyr3);
                        }
                        else if (str3.ToString() == "3")
                        {
                            RegisterHotKey(this.main.Handle, 1, 0x0004, (uint)hot_keyr3);
                        }
                        else if (str3.ToString() == "4")
                        {
                            RegisterHotKey(this.main.Handle, 1, 0x0003, (uint)hot_keyr3);
                        }
                        else if (str3.ToString() == "5")
                        {
                            RegisterHotKey(this.main.Handle, 1, 0x0006, (uint)hot_keyr3);
                        }//핫키에 상관 함수를 파악해 핫키(rshitkey)설정//
                        else if (str3.ToString() == "6")
                        {
                            RegisterHotKey(this.main.Handle, 1, 0x0005, (uint)hot_keyr3);
                        }
                        else if (str3.ToString() == "7")
                        {
                            RegisterHotKey(this.main.Handle, 1, 0x0007, (uint)hot_keyr3);
                        }
                        else
                        {
                            MessageBox.Show("err");
                        }
                        GC.Collect();
                        Dispose();
                    }
                    catch
                    {
                        MessageBox.Show("인증,결제,저작권 관련 사진은 캡처가 되지 않습니다.\n관련된 창을 종료 후 다시 시도해주세요.\n\n증상이 계속된다면 support@mail.example으로 연락 부탁드립니다.ㅡ");
                    }
                }

                else if (m.WParam == (IntPtr)5) //윈도우 캡쳐
                    {
                    try
                    {
                        for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
                        {
                            if (Application.OpenForms[i].Name == "NoLive")
                            {
                                Application.OpenForms[i].Dispose();
                            }
                        }
                    }
                    catch
                    {
                    }
                    // The W key hands over to WindowCap with the main form and disposes the
                    // overlay. Pointer speed and the main form's hotkeys are not touched on this
                    // path.
                    new WindowCap(main).Show();
                    Dispose();
                    GC.Collect();
                }

            }
            base.WndProc(ref m);
        }


        //가려졌던 창들이 다시 그려질 때까지 기다림: X 서버의 Expose가 한 번의 DoEvents보다 늦게 올 수 있음
        public static void WaitForRepaint()
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(100);
            Application.DoEvents();
        }

        /// <summary>
        /// A temporary form is created only to get a Graphics for reading the DPI; both are
        /// disposed before returning.
        /// </summary>
        public static SizeF GetCurrentDpi()
        {
            using (var form = new Form())
            {
                using (Graphics g = form.CreateGraphics())
                {
                    var dpi = new SizeF();
                    dpi.Width = g.DpiX;
                    dpi.Height = g.DpiY;
                    return dpi;
                }
            }
        }

        /// <summary>
        /// The ratio of physical to logical vertical resolution, for example 1350 / 1080 = 1.25.
        /// Float division means a logical height of 0 gives infinity, not an exception.
        /// </summary>
        private float getScalingFactor()
        {
            var g = Graphics.FromHwnd(IntPtr.Zero);
            IntPtr desktop = g.GetHdc();
            int logicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.VERTRES);
            int physicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.DESKTOPVERTRES);

            return (float)physicalScreenHeight / logicalScreenHeight; // 1.25 = 125%
        }

        /// <summary>
        /// Auto-repeat fires this repeatedly while Ctrl is held; each call sets the same slowest
        /// speed.
        /// </summary>
        public void CaptureMode_KeyDown(object sender, KeyEventArgs e)
        {

            if (((e.Modifiers & Keys.Control) == Keys.Control))
            {
                SystemParametersInfo(SPI_SETMOUSESPEED, 0, 1, 0);
            }
        }

        /// <summary>
        /// Only releasing Ctrl itself restores the speed. Releasing another key while Ctrl is down
        /// does not.
        /// </summary>
        public void CaptureMode_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ControlKey)
            {
                SystemParametersInfo(SPI_SETMOUSESPEED, 0, mouseSpeed, 0);
            }
        }

        private void CaptureMode_FormClosed(object sender, FormClosedEventArgs e)
        {

        }

        private void CaptureMode_FormClosing(object sender, FormClosingEventArgs e)
        {

        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            pictureBox1.Dispose();
        }

        /// <summary>
        /// components owns timer1, so disposing the form disposes the timer too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// TransparencyKey must stay equal to the selection brush colour for the hole to appear.
        /// Opacity 0.5 gives the dimmed look, and DoubleBuffered matters because every mouse move
        /// repaints.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaptureMode));
            this.label1 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Enabled = false;
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label1.Font = new System.Drawing.Font("맑은 고딕", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(38, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(234, 70);
            this.label1.TabIndex = 0;
            this.label1.Text = "좌클릭 드래그: 캡처 | 우클릭 드래그: 캡처 후 즉시 저장\r\nA키: 전체 화면 캡처 | W키: 선택 창 캡처\r\nCtrl을 누르는 동안엔 마우스 정밀 조정이 가능합니다.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = global::WhiteCapture.Properties.Resources.capture;
            this.pictureBox1.Location = new System.Drawing.Point(12, 181);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(200, 253);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // CaptureMode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(578, 443);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Cursor = System.Windows.Forms.Cursors.Cross;
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "CaptureMode";
            this.Opacity = 0.5D;
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "CaptureMode";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.LavenderBlush;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CaptureMode_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CaptureMode_FormClosed);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.CaptureMode_Paint);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CaptureMode_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CaptureMode_KeyUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CaptureMode_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CaptureMode_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CaptureMode_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
