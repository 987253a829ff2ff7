/*
 * Shows a captured image in a borderless, topmost window that can be dragged around the screen.
 * Its context menu can close this window or every window titled like it, save the image quickly to
 * a folder set in Options.ini or through a dialog, copy it, change its opacity, toggle topmost, or
 * start editing. Window chrome comes from two places: CreateParams adds a drop-shadow class style
 * when desktop composition is off, and WndProc extends the DWM frame when it is on. The three
 * mouse handlers branch on isEdit. Outside edit mode they open ActionSelect and show ActionGuide
 * hints. In edit mode, editSelect.modeset picks pen, rectangle or line; previews run through lr
 * and the Paint handler, and MouseUp commits shapes into bmp. Edit_Click must run before edit mode
 * works, because it creates editSelect, editGuide and editStartImage, which those handlers read.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WhiteCapture
{
    /// <summary>
    /// Each instance holds one image in pictureBox1, and the form sizes itself to that image
    /// because both the form and the picture box are AutoSize.
    /// </summary>
    public class WhiteCaptureImagePop : Form
    {
        //==============================================================================================
        // 그림자 효과
        //==============================================================================================
        private const int WM_NCHITTEST = 0x0084;
        /// <summary>
        /// These are hit-test results from Win32; WndProc turns HTCLIENT into HTCAPTION after the
        /// base hit-test has run.
        /// </summary>
        private const int HTCLIENT = 0x0001;
        private const int HTCAPTION = 0x0002;

        /// <summary>
        /// WinForms reads this property whenever it creates the window handle, so it runs again
        /// every time the handle is recreated, for example after a ShowInTaskbar change. The getter
        /// also refreshes m_aeroEnabled as a side effect. With composition on, no class shadow is
        /// added and the DWM frame extension in WndProc applies instead.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // The field is set before the window exists, so WndProc already has the current
                // value when the first WM_NCPAINT arrives for the new handle.
                m_aeroEnabled = CheckAeroEnabled();

                CreateParams cp = base.CreateParams;
                if (!m_aeroEnabled)
                    cp.ClassStyle |= CS_DROPSHADOW;

                return cp;
            }
        }
        /// <summary>
        /// Cached composition state from the last CreateParams read; WndProc reads it on every
        /// WM_NCPAINT.
        /// </summary>
        private bool m_aeroEnabled;
        /// <summary>
        /// This class-style bit is OR-ed into CreateParams.ClassStyle only when composition is off.
        /// </summary>
        private const int CS_DROPSHADOW = 0x00020000;
        /// <summary>
        /// Non-client paint is the message on which WndProc applies the DWM attribute and margins.
        /// </summary>
        private const int WM_NCPAINT = 0x0085;
        private const int WM_ACTIVATEAPP = 0x001C;

        /// <summary>
        /// Sequential layout keeps the fields in the native order (left, right, top, bottom),
        /// because the struct is passed by reference to DwmExtendFrameIntoClientArea; reordering
        /// the fields would move the margins to the wrong edges.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MARGINS
        {
            public int leftWidth;
            public int rightWidth;
            public int topHeight;
            public int bottomHeight;
        }

        /// <summary>
        /// Returns an HRESULT, which WndProc does not check.
        /// </summary>
        [DllImport("dwmapi.dll",EntryPoint = "DwmExtendFrameIntoClientArea")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

        /// <summary>
        /// attrValue is passed by reference and attrSize gives its size in bytes, so an int value
        /// goes with a size of 4.
        /// </summary>
        [DllImport("dwmapi.dll",EntryPoint = "DwmSetWindowAttribute")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        /// <summary>
        /// Writes the composition state into pfEnabled; the HRESULT return value is not checked by
        /// the caller.
        /// </summary>
        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        public static extern int DwmIsCompositionEnabled(ref int pfEnabled);

        /// <summary>
        /// Returns true only when the OS major version is at least 6 and DWM reports composition as
        /// 1. If the call fails, enabled stays 0 and the result is false, which makes CreateParams
        /// fall back to CS_DROPSHADOW.
        /// </summary>
        private bool CheckAeroEnabled()
        {
            // P/Invoke binds an entry point on its first call, so gating the call by version keeps
            // dwmapi.dll from being loaded on systems older than major version 6.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                int enabled = 0;
                DwmIsCompositionEnabled(ref enabled);
                // Only an exact 1 counts as enabled; any other value gives false.
                return enabled == 1;
            }
            return false;
        }

        /// <summary>
        /// The DWM work runs before base processing of WM_NCPAINT. The hit-test rewrite has to come
        /// after base.WndProc, because it inspects the result that the base handler wrote into
        /// m.Result.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // m_aeroEnabled reflects the last time CreateParams was read, that is, the most recent
            // handle creation.
            if (m.Msg == WM_NCPAINT && m_aeroEnabled)
            {
                int val = 2;
                // val is passed by reference and 4 is the byte size of that int, matching the
                // attrSize contract.
                DwmSetWindowAttribute(Handle, 2, ref val, 4);
                // These margins are applied again on every WM_NCPAINT, not once per handle.
                MARGINS margins = new MARGINS
                {
                    bottomHeight = 1,
                    leftWidth = 0,
                    rightWidth = 0,
                    topHeight = 0
                };
                DwmExtendFrameIntoClientArea(Handle, ref margins);
            }
            // base.WndProc fills m.Result with the default hit-test code, which the check below
            // needs.
            base.WndProc(ref m);
            // Only HTCLIENT answers are rewritten; border and other hit codes pass through
            // unchanged. Once the answer is HTCAPTION, Windows treats a press on the form's own
            // client surface like a press on a title bar, so the borderless window can be dragged
            // there. Presses over pictureBox1 are hit-tested by that control instead and go to the
            // mouse handlers.
            if (m.Msg == WM_NCHITTEST && (int)m.Result == HTCLIENT)
            {
                m.Result = (IntPtr)HTCAPTION;
            }
        }

        [DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
        private static extern IntPtr CreateRoundRectRgn
            (
                int nLeftRect,     // x-coordinate of upper-left corner
                int nTopRect,      // y-coordinate of upper-left corner
                int nRightRect,    // x-coordinate of lower-right corner
                int nBottomRect,   // y-coordinate of lower-right corner
                int nWidthEllipse, // width of ellipse
                int nHeightEllipse // height of ellipse
            );

        /// <summary>
        /// Reads one key from an INI section into retVal, writing at most size characters and
        /// returning def when the key is absent. The save handlers compare the result against "1",
        /// "2" and "3", so any other value falls through to their else branches.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Runs when the form first loads. On systems below version 6.2 it rewrites the window
        /// style in the same way the opacity and topmost handlers do after they recreate the
        /// handle.
        /// </summary>
        private void ImagePop_Load(object sender, EventArgs e)
        {
            // Only below Windows 8 (6.2). Windows 8 and later report 6.2 when the app has no
            // compatibility manifest, so they are left out too.
            if (Environment.OSVersion.Version < new Version(6, 2))
            {
                // GetWindowLong returns the style as an int; the cast lets the flag operators of
                // WindowStyle work on it.
                WindowStyle nRet = (WindowStyle)GetWindowLong(this.Handle, GWL_STYLE);
                // WS_CAPTION is 0x00C00000, which is WS_BORDER 0x00800000 plus WS_DLGFRAME
                // 0x00400000. Clearing both and then OR-ing WS_BORDER back in the next line has
                // this net effect: WS_DLGFRAME ends cleared, WS_BORDER ends set whatever it was
                // before, and WS_Tans is added.
                nRet &= ~(WindowStyle.WS_CAPTION | WindowStyle.WS_BORDER);
                nRet |= (WindowStyle.WS_Tans | WindowStyle.WS_BORDER);
                // The return value, the previous style, is ignored. The edit lives on this handle
                // only, so a recreated handle needs it applied again.
                SetWindowLong(this.Handle, GWL_STYLE, (int)nRet);
            }
        }

        /// <summary>
        /// Flags enum of Win32 window styles used for the style edits. WS_POPUP needs an unchecked
        /// cast because 0x80000000 does not fit in an int. WS_MINIMIZEBOX shares 0x00020000 with
        /// WS_GROUP, and WS_MAXIMIZEBOX shares 0x00010000 with WS_TABSTOP, so ToString may print
        /// either name for those bits.
        /// </summary>
        [Flags()]
        public enum WindowStyle
        {
            /// <summary>
            /// <para>The window is an overlapped window. An overlapped window has a title bar and a border.</para>
            /// <para>Same as the WS_TILED style.</para>
            /// </summary>
            WS_OVERLAPPED = 0x00000000,
            /// <summary>
            /// <para>The window is a pop-up window.</para>
            /// <para>This style cannot be used with the WS_CHILD style.</para>
            /// </summary>
            WS_POPUP = unchecked((int)0x80000000L),
            /// <summary>
            /// <para>The window is a child window. A window with this style cannot have a menu bar. This style cannot be used with the WS_POPUP</para>
            /// <para>style.Same as the WS_CHILDWINDOW style.</para>
            /// </summary>
            WS_CHILD = 0x40000000,
            /// <summary>
            /// <para>The window is initially minimized.</para>
            /// <para>Same as the WS_ICONIC style.</para>
            /// </summary>
            WS_MINIMIZE = 0x20000000,
            /// <summary>
            /// <para>The window is initially visible.</para>
            /// <para>This style can be turned on and off by using the ShowWindow or SetWindowPos function.</para>
            /// <para>You can use the WS_VISIBLE style to create overlapping windows.For windows that overlap the desktop window (created with</para>
            /// <para>the WS_POPUP style) it is better to use the CreateWindow or CreateWindowEx function to create the window initially invisible,</para>
            /// <para>draw the contents of the window, and then call ShowWindow to display the window. If you do not do this,</para>
            /// <para>the window receives a WM_PAINT message while overlapping the desktop and the desktop is repainted</para>
            /// <para>directly instead of sending out the WM_PAINT message.</para>
            /// </summary>
            WS_VISIBLE = 0x10000000,
            /// <summary>
            /// <para>The window is initially disabled.</para>
            /// <para>A disabled window cannot receive input from the user.</para>
            /// <para>To change this after a window has been created, use the EnableWindow function.</para>
            /// </summary>
            WS_DISABLED = 0x08000000,
            /// <summary> 
            /// <para>Clips child windows relative to each other;</para>
            /// <para>That is, when a particular child window receives a WM_PAINT message,</para>
            /// <para>the WS_CLIPSIBLINGS style clips all other overlapping child windows out of the region of the child window to be updated.</para>
            /// <para>If WS_CLIPSIBLINGS is not specified and child windows overlap,</para>
            /// <para>it is possible, when drawing within the client area of a child window,</para>
            /// <para>to draw within the client area of a neighboring child window.</para>
            /// </summary>
            WS_CLIPSIBLINGS = 0x04000000,
            /// <summary>
            /// <para>Excludes the area occupied by child windows when drawing occurs within the parent window. This style is used when</para>
            /// <para>creating the parent window.</para>
            /// </summary>
            WS_CLIPCHILDREN = 0x02000000,
            /// <summary>
            /// <para>The window is initially maximized.</para>
            /// </summary>
            WS_MAXIMIZE = 0x01000000,
            /// <summary>
            /// <para>The window has a title bar (includes the WS_BORDER style).</para>
            /// </summary>
            WS_CAPTION = 0x00C00000,
            /// <summary>
            /// <para>The window has a thin-line border.</para>
            /// </summary>
            WS_BORDER = 0x00800000,
            /// <summary>
            /// <para>The window has a border of a style typically used with dialog boxes. A window with this style cannot have a title bar.</para>
            /// </summary>
            WS_DLGFRAME = 0x00400000,
            /// <summary>
            /// <para>The window has a vertical scroll bar.</para>
            /// </summary>
            WS_VSCROLL = 0x00200000,
            /// <summary>
            /// <para>The window has a horizontal scroll bar.</para>
            /// </summary>
            WS_HSCROLL = 0x00100000,
            /// <summary>
            /// <para>The window has a window menu on its title bar. The WS_CAPTION style must also be specified.</para>
            /// </summary>
            WS_SYSMENU = 0x00080000,
            /// <summary>
            /// <para>The window has a sizing border. Same as the WS_SIZEBOX style.</para>
            /// </summary>
            WS_THICKFRAME = 0x00040000,
            /// <summary>
            /// <para>The window is the first control of a group of controls.</para>
            /// <para>The group consists of this first control and all controls defined after it, </para>
            /// <para>up to the next control with the WS_GROUP style.</para>
            /// <para>The first control in each group usually has the WS_TABSTOP style so that the user can move from group to group.</para>
            /// <para>The user can subsequently change the keyboard focus from one control in the group to the next control in the group by using the direction keys.</para>
            /// </summary>
            WS_GROUP = 0x00020000,
            /// <summary>
            /// <para>The window is a control that can receive the keyboard focus when the user presses the TAB key.</para>
            /// <para>Pressing the TAB key changes the keyboard focus to the next control with the WS_TABSTOP style.</para>
            /// </summary>
            WS_TABSTOP = 0x00010000,

            /// <summary>
            /// <para>The window has a minimize button. Cannot be combined with the WS_EX_CONTEXTHELP style. The WS_SYSMENU style must also be specified.</para>
            /// </summary>
            WS_MINIMIZEBOX = 0x00020000,
            /// <summary>
            /// <para>The window has a maximize button. Cannot be combined with the WS_EX_CONTEXTHELP style. The WS_SYSMENU style must also be specified.</para>
            /// </summary>
            WS_MAXIMIZEBOX = 0x00010000,
            /// <summary>
            /// <para>The window is an overlapped window.</para>
            /// <para>Same as the WS_OVERLAPPED style.</para>
            /// </summary>
            WS_TILED = WS_OVERLAPPED,
            /// <summary>
            /// <para> The window is initially minimized.</para>
            /// <para>Same as the WS_MINIMIZE style.</para>
            /// </summary>
            WS_ICONIC = WS_MINIMIZE,
            /// <summary>
            /// <para>The window has a sizing border.</para>
            /// <para>Same as the WS_THICKFRAME style.</para>
            /// </summary>
            WS_SIZEBOX = WS_THICKFRAME,
            /// <summary>
            /// <para>The window is an overlapped window. Same as the WS_OVERLAPPEDWINDOW style.</para>
            /// </summary>
            WS_TILEDWINDOW = WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX,
            /// <summary>
            /// <para>The window is an overlapped window.</para>
            /// <para>Same as the WS_TILEDWINDOW style.</para>
            /// </summary>
            WS_OVERLAPPEDWINDOW = WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX,
            /// <summary>
            /// <para>The window is a pop-up window.</para>
            /// <para>This style cannot be used with the WS_CHILD style.</para>
            /// <para>The WS_POPUPWINDOW style is the WS_BORDER, WS_POPUP, and WS_SYSMENU Windows styles combined.</para>
            /// </summary>
            WS_POPUPWINDOW = WS_POPUP | WS_BORDER | WS_SYSMENU,
            /// <summary>
            /// <para>The windows is a child window.</para>
            /// <para>Same as the WS_CHILD style.</para>
            /// </summary>
            WS_CHILDWINDOW = WS_CHILD,

            /// 트랜스
            WS_Tans = 32
        }

        /// <summary>
        /// The offset -16 selects the window style value for GetWindowLong and SetWindowLong.
        /// </summary>
        private const int GWL_STYLE = (-16);
        /// <summary>
        /// Each style edit in this class reads the current style through this call first, so bits
        /// that the edit does not touch are kept.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hWnd, int Offset);
        /// <summary>
        /// Writes the new style and returns the old one, which every caller here ignores.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hWnd, int Offset, int newLong);

        /// <summary>
        /// Selects the branch in all three mouse handlers and, while true, cancels the context
        /// menu. It is public, so other forms can read or change it; within this class only
        /// Edit_Click sets it.
        /// </summary>
        public bool isEdit = false;
        /// <summary>
        /// cmode, main and wincap hold the source object of whichever constructor was used; each
        /// constructor sets only its own field.
        /// </summary>
        CaptureMode cmode;
        Main main;
        WindowCap wincap;
        /// <summary>
        /// Working bitmap for edit mode. Each mouse press replaces it with a copy of the image as
        /// currently shown, strokes and committed shapes go into it, and pictureBox1.Image then
        /// points at it.
        /// </summary>
        public Bitmap bmp;
        /// <summary>
        /// Press position in pictureBox1 coordinates. The drag code moves the window by the
        /// difference between this point and each later cursor position.
        /// </summary>
        private Point mousePoint;

        Pen pen = new Pen(Color.Red, 10);
        /// <summary>
        /// ppen and brush are replaced on every edit-mode press and again in the Paint handler,
        /// each time built from the current color and size after the old instance is disposed.
        /// </summary>
        Pen ppen;
        SolidBrush brush;
        /// <summary>
        /// prevX and prevY store the last pen point plus half the pen size. The move handler
        /// subtracts that half again, so each segment starts at the raw previous point. For
        /// example, with size 10 a press at (100,50) stores (105,55), and the next segment is drawn
        /// from (100,50).
        /// </summary>
        int prevX;
        int prevY;
        /// <summary>
        /// Copied from editGuide.pensize.Value at every edit-mode press, so a size change applies
        /// from the next press.
        /// </summary>
        int size = 10;//펜크기
        /// <summary>
        /// Copied from editGuide.cl at every press; red is used only until then.
        /// </summary>
        Color color = Color.Red;
        /// <summary>
        /// Only Location is used: it is the anchor corner fixed at the press in rectangle mode.
        /// </summary>
        Rectangle rect;
        /// <summary>
        /// The handlers compare editSelect.modeset against the literals 1, 2 and 3, which match
        /// PEN, SHAPE and LINE here.
        /// </summary>
        public enum Mode
        {
            PEN = 1,
            SHAPE,
            LINE
        }

        /// <summary>
        /// In rectangle mode width and height are the non-negative size of the rectangle. In line
        /// mode they hold the end point's X and Y instead.
        /// </summary>
        int width;//도형+선
        int height;
        /// <summary>
        /// shapeX and shapeY are the rectangle's top-left corner, or the start point of a line.
        /// </summary>
        int shapeX;
        int shapeY;
        /// <summary>
        /// Selects what Paint draws over the image: 1 is a filled rectangle, 2 an outlined
        /// rectangle, 5 a line, and any other value no preview. MouseUp sets it back to 0 after a
        /// shape is committed.
        /// </summary>
        public int lr = 0;

        /// <summary>
        /// Both are rebuilt by the mouse handlers; MouseMove reads the picture-box positions of
        /// ActionSelect to decide which hint to show.
        /// </summary>
        private ActionSelect ActionSelect;
        private ActionGuide ActionGuide;

        /// <summary>
        /// With a null class name the window is matched on its title alone, and any top-level
        /// window with that exact title matches, including ones in other processes.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string IpClassName, string IpWindowName);

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, UInt32 Msg, int wParam, int lParam);

        /// <summary>
        /// With this constructor pictureBox1 gets no image.
        /// </summary>
        public WhiteCaptureImagePop()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the capture-mode source in cmode; only its bitmap is read here.
        /// </summary>
        public WhiteCaptureImagePop(CaptureMode _cmode)
        {
            InitializeComponent();
            cmode = _cmode;

            // The capture bitmap is copied, so later drawing never touches cmode.bmp. The Main
            // and WindowCap constructors instead share the caller's image object.
            pictureBox1.Image = new Bitmap(cmode.bmp);

            // Setting true and then false leaves the form out of the taskbar.
            this.ShowInTaskbar = true;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Edit mode still draws only into copies, because MouseDown copies pictureBox1.Image into
        /// bmp before any stroke.
        /// </summary>
        public WhiteCaptureImagePop(Main _main)
        {
            InitializeComponent();
            main = _main;

            pictureBox1.Image = main.lastImage;
        }

        /// <summary>
        /// The bitmap in wincap.bmp becomes the displayed image directly, without a copy.
        /// </summary>
        public WhiteCaptureImagePop(WindowCap _wincap)
        {
            InitializeComponent();
            wincap = _wincap;

            pictureBox1.Image = wincap.bmp;
        }

        /// <summary>
        /// Runs after pictureBox1 has drawn its Image, so previews appear on top of it on screen
        /// only. Nothing touches bmp until MouseUp commits the shape. Each paint recreates the
        /// brush or pen from the current color and size.
        /// </summary>
        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            // A left drag in rectangle mode sets lr to 1.
            if(lr == 1)
            {
                brush?.Dispose();
                brush = new SolidBrush(color);
                e.Graphics.FillRectangle(brush, shapeX, shapeY, width, height); // 채우기     
            }
            else if(lr == 2)
            {
                // A right drag in rectangle mode sets lr to 2, which gives an outline drawn with
                // the pen width.
                ppen?.Dispose();
                ppen = new Pen(color, size);
                e.Graphics.DrawRectangle(ppen, shapeX, shapeY, width, height); // 외곽선
            }
            else if(lr == 5)
            {
                // lr 5 comes from a left drag in line mode.
                ppen?.Dispose();
                ppen = new Pen(color, size);
                // width and height are used here as the end point, not as a size. For example, a
                // press at (10,20) dragged to (110,70) draws from (10,20) to (110,70).
                e.Graphics.DrawLine(ppen, shapeX, shapeY, width, height);
            }
            else
            {
                try
                {
                    e.Dispose();
                }catch{}
            }
        }

        /// <summary>
        /// Outside edit mode a left press prepares a window drag and opens ActionSelect. In edit
        /// mode any press takes the current pen settings and a fresh working bitmap, and records
        /// the start point for the current mode. Every exception is swallowed by the catch.
        /// </summary>
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (isEdit == false)
                {
                    if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                    {
                        // pictureBox1 sits at (0,0) inside the form, so these coordinates are also
                        // form client coordinates.
                        mousePoint = new Point(e.X, e.Y);

                        // A new ActionSelect is created for each left press and receives this
                        // form. MouseMove hit-tests against its three picture boxes.
                        this.ActionSelect = new ActionSelect(this);
                        this.ActionSelect.Show();
                        // The lookup by form Name returns the first open form with that name; if
                        // none is found, the exception lands in the catch.
                        Application.OpenForms["ActionSelect"].Activate();
                    }
                }
                else if (isEdit == true)
                {
                    // editGuide is set only by Edit_Click; if it is null, the press stops here
                    // inside the catch and no working bitmap is made.
                    size = editGuide.pensize.Value;
                    color = editGuide.cl;
                    // The half-size offset is stored here and undone when the next segment is
                    // drawn.
                    prevX = e.X + (size / 2);
                    prevY = e.Y + (size / 2);
                    ppen?.Dispose();
                    brush?.Dispose();
                    ppen = new Pen(color, size);
                    brush = new SolidBrush(color);
                    // The new bmp is a copy of what is on screen when the press happens. Every
                    // stroke, and every erase through editStartImage, builds on this copy.
                    bmp = new Bitmap(this.pictureBox1.Image);

                    // Rectangle mode fixes the anchor corner at the press point; MouseMove
                    // normalizes against it.
                    if (editSelect.modeset == 2)
                    {
                        rect.Location = e.Location;
                    }
                    else if (editSelect.modeset == 3)
                    {
                        shapeX = e.Location.X;
                        shapeY = e.Location.Y;
                    }

                }
                GC.Collect();
            }
            catch { }
        }

        /// <summary>
        /// Shared by the edit handlers as their using variable. Each using block disposes it at the
        /// end, so it never holds a live Graphics between events.
        /// </summary>
        Graphics g;
        /// <summary>
        /// Outside edit mode a left drag moves the window and shows or hides one ActionGuide,
        /// depending on which ActionSelect box the cursor is over. In edit mode it draws pen
        /// strokes, erases, or updates shape previews.
        /// </summary>
        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (isEdit == false)
                {
                    if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                    {
                        // This local rect hides the field of the same name, so the anchor used by
                        // rectangle mode stays as it was.
                        Rectangle rect = Rectangle.Empty;
                        foreach (Screen screen in Screen.AllScreens)
                        {
                            rect = Rectangle.Union(rect, screen.Bounds);
                        }
                        // Only the width and height of the union are kept. Two 1920x1080 screens
                        // side by side starting at x=0 give 3840 by 1080.
                        Size _TotalSize = new Size(rect.Width, rect.Height);
                        // The window moves by the cursor's offset from the press point. For
                        // example, a press at (50,40) with the cursor now at (60,45) moves the
                        // window 10 right and 5 down. Because the window follows the cursor, e
                        // stays near mousePoint.
                        this.Location = new Point(this.Left - (mousePoint.X - e.X), this.Top - (mousePoint.Y - e.Y));
                        // For example, with a total width of 3840, Left 3835 gives 3845 > 3840, so
                        // Left becomes 3825; the pull-back repeats on every move past that edge.
                        if (this.Left + 10 > _TotalSize.Width)
                        {
                            this.Left = this.Left - 10;
                        }

                        // A fresh ActionGuide is built on every move but shown only when the
                        // cursor is over a target and no guide is open yet.
                        this.ActionGuide = new ActionGuide();

                        // The four nested checks test whether the cursor's screen position lies
                        // strictly inside pictureBox1 of ActionSelect. That box's rectangle is
                        // taken as the form's Left and Top plus the box's own offset.
                        if (Control.MousePosition.X > this.ActionSelect.Left + this.ActionSelect.pictureBox1.Left)
                        {
                            if (Control.MousePosition.X < this.ActionSelect.Left + this.ActionSelect.pictureBox1.Left + this.ActionSelect.pictureBox1.Width)
                            {
                                if (Control.MousePosition.Y > this.ActionSelect.Top + this.ActionSelect.pictureBox1.Top)
                                {
                                    if (Control.MousePosition.Y < this.ActionSelect.Top + this.ActionSelect.pictureBox1.Top + this.ActionSelect.pictureBox1.Height)
                                    {
                                        // Only one guide is shown at a time; if one is already
                                        // open, the ActionGuide built above stays unshown.
                                        foreach (Form a in Application.OpenForms)
                                        {
                                            if (a.Name == "ActionGuide")
                                            {
                                                return;
                                            }
                                        }
                                        ActionGuide.label1.Text = "이 이미지를 화면에서 제거합니다.";
                                        ActionGuide.Show();
                                        return;
                                    }
                                }
                            }
                        }

                        // Same test for the second box. Because the first box is checked first, it
                        // wins if the boxes overlap.
                        if (Control.MousePosition.X > this.ActionSelect.Left + this.ActionSelect.pictureBox2.Left)
                        {
                            if (Control.MousePosition.X < this.ActionSelect.Left + this.ActionSelect.pictureBox2.Left + this.ActionSelect.pictureBox2.Width)
                            {
                                if (Control.MousePosition.Y > this.ActionSelect.Top + this.ActionSelect.pictureBox2.Top)
                                {
                                    if (Control.MousePosition.Y < this.ActionSelect.Top + this.ActionSelect.pictureBox2.Top + this.ActionSelect.pictureBox2.Height)
                                    {
                                        foreach (Form a in Application.OpenForms)
                                        {
                                            if (a.Name == "ActionGuide")
                                            {
                                                return;
                                            }
                                        }
                                        ActionGuide.label1.Text = "이 이미지를 설정한 경로에 저장합니다";
                                        ActionGuide.Show();
                                        return;
                                    }
                                }
                            }
                        }

                        // Same test for the third box, which has its own hint text.
                        if(Control.MousePosition.X > this.ActionSelect.Left + this.ActionSelect.pictureBox3.Left)
                        {
                            if (Control.MousePosition.X < this.ActionSelect.Left + this.ActionSelect.pictureBox3.Left + this.ActionSelect.pictureBox3.Width)
                            {
                                if (Control.MousePosition.Y > this.ActionSelect.Top + this.ActionSelect.pictureBox3.Top)
                                {
                                    if (Control.MousePosition.Y < this.ActionSelect.Top + this.ActionSelect.pictureBox3.Top + this.ActionSelect.pictureBox3.Height)
                                    {
                                        foreach (Form a in Application.OpenForms)
                                        {
                                            if (a.Name == "ActionGuide")
                                            {
                                                return;
                                            }
                                        }
                                        ActionGuide.label1.Text = "이 이미지를 다른 이름으로 저장합니다";
                                        ActionGuide.Show();
                                        return;
                                    }
                                }
                            }
                        }

                        // The cursor is over none of the three boxes, so any open guide is found
                        // by name and disposed.
                        foreach (Form a in Application.OpenForms)
                        {
                            if (a.Name == "ActionGuide")
                            {
                                Application.OpenForms["ActionGuide"].Dispose();
                            }
                        }
                    }
                }
                else if (isEdit == true)
                {
                    // The left button draws: pen strokes go straight into bmp, while rectangle and
                    // line shapes only preview through Paint.
                    if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                    {
                        
                        // Each move adds a segment from the previous point and a filled circle of
                        // diameter size centred on the cursor. The circle rounds the joints
                        // between segments.
                        if (editSelect.modeset == 1)
                        {
                            using (g = Graphics.FromImage(bmp))
                            {
                                g.DrawLine(ppen, prevX - (size / 2), prevY - (size / 2), e.X, e.Y);
                                g.FillEllipse(brush, e.X - (size / 2), e.Y - (size / 2), size, size);
                            }
                            // Assigning bmp again makes the PictureBox show the bitmap that was
                            // just changed.
                            this.pictureBox1.Image = bmp;
                            prevX = e.X + (size / 2);
                            prevY = e.Y + (size / 2);
                        }

                        else if (editSelect.modeset == 2)
                        {
                            // The rectangle is normalized so that width and height never go
                            // negative. For example, with the anchor at (100,100) and the cursor
                            // at (60,130), shapeX is 60 and width 40, shapeY is 100 and height 30.
                            if (e.Location.X < rect.Location.X)
                            {
                                width = rect.Location.X - e.Location.X;
                                shapeX = e.Location.X;
                            }                                                    
                            else if (e.Location.X >= rect.Location.X)
                            {
                                width = e.Location.X - rect.Location.X;
                                shapeX = rect.Location.X;
                            }

                            if (e.Location.Y < rect.Location.Y)
                            {
                                height = rect.Location.Y - e.Location.Y;
                                shapeY = e.Location.Y;
                            }                                
                            else if (e.Location.Y >= rect.Location.Y)
                            {
                                height = e.Location.Y - rect.Location.Y;
                                shapeY = rect.Location.Y;
                            }
                            // The filled preview is drawn by Paint after Invalidate; nothing is
                            // written to bmp yet.
                            lr = 1;
                            this.pictureBox1.Invalidate();
                        }
                        else if (editSelect.modeset == 3)
                        {
                            // The end point follows the cursor, while the start stays where
                            // MouseDown put it.
                            width = e.Location.X;
                            height = e.Location.Y;
                            lr = 5;
                            this.pictureBox1.Invalidate();
                        }
                    }

                    else if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
                    {
                        if (editSelect.modeset == 1)
                        {
                            // A right drag in pen mode erases: it copies a 2*size square around
                            // the cursor back from editStartImage, which is the image as it was when
                            // editing started.
                            using (g = Graphics.FromImage(bmp))
                            {
                                // Source and destination rectangles are the same, so pixels are
                                // copied one to one. With size 10 and the cursor at (50,50), the
                                // square from (40,40) to (60,60) is restored from editStartImage.
                                g.DrawImage(editStartImage, new Rectangle(e.X - size, e.Y - size, size * 2, size * 2),
                                new Rectangle(e.X - size, e.Y - size, size * 2, size * 2), GraphicsUnit.Pixel);
                            }
                            this.pictureBox1.Image = bmp;
                        }

                        else if (editSelect.modeset == 2)
                        {
                            // Same normalization as the left-button branch, but lr 2 makes the
                            // preview and the commit an outline.
                            if (e.Location.X < rect.Location.X)
                            {
                                width = rect.Location.X - e.Location.X;
                                shapeX = e.Location.X;
                            }
                            else if (e.Location.X >= rect.Location.X)
                            {
                                width = e.Location.X - rect.Location.X;
                                shapeX = rect.Location.X;
                            }

                            if (e.Location.Y < rect.Location.Y)
                            {
                                height = rect.Location.Y - e.Location.Y;
                                shapeY = e.Location.Y;
                            }
                            else if (e.Location.Y >= rect.Location.Y)
                            {
                                height = e.Location.Y - rect.Location.Y;
                                shapeY = rect.Location.Y;
                            }
                            lr = 2;
                            this.pictureBox1.Invalidate();
                        }
                    }
                    // Repaints after every edit-mode move, whichever button is held, so a preview
                    // is also cleared when lr is 0.
                    this.pictureBox1.Invalidate();
                }
            }
            catch { }
        }

        /// <summary>
        /// Outside edit mode it closes the ActionSelect and ActionGuide opened for the drag. In
        /// edit mode it commits the previewed rectangle or line into bmp and brings the edit forms
        /// forward again.
        /// </summary>
        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (isEdit == false)
                {
                    Rectangle rect = Rectangle.Empty;
                    foreach (Screen screen in Screen.AllScreens)
                    {
                        rect = Rectangle.Union(rect, screen.Bounds);
                    }
                    Size _TotalSize = new Size(rect.Width, rect.Height);
                    // The test uses only the primary screen's width. For example, at 1920 wide
                    // barLeft is 785, so a release at x from 785 to 1135 and y up to 72 keeps
                    // ActionSelect open. A release anywhere else disposes it.
                    Rectangle bounds = Screen.PrimaryScreen.Bounds;
                    int barLeft = bounds.Width / 2 - 175;
                    if ((Control.MousePosition.X < barLeft) || (Control.MousePosition.X > barLeft + 350) || (Control.MousePosition.Y > 72))
                    {
                        Application.OpenForms["ActionSelect"].Dispose();
                    }
                    // If no ActionGuide is open, the lookup yields null and the exception lands in
                    // the catch, which also skips the rest of this method.
                    Application.OpenForms["ActionGuide"].Dispose();
                }
                else if (isEdit == true)
                {
                    // lr shows which button made the preview: 2 commits an outline with ppen and 1
                    // commits a fill with brush, both drawn into bmp with the last normalized
                    // shapeX, shapeY, width and height.
                    if (editSelect.modeset == 2)
                    {
                        if (lr == 2)
                        {
                            using (g = Graphics.FromImage(bmp))
                            {
                                g.DrawRectangle(ppen, shapeX, shapeY, width, height);
                                this.pictureBox1.Image = bmp;
                                lr = 0;
                                this.pictureBox1.Invalidate();
                            }
                        }
                        if (lr == 1)
                        {
                            using (g = Graphics.FromImage(bmp))
                            {
                                g.FillRectangle(brush, shapeX, shapeY, width, height);
                                this.pictureBox1.Image = bmp;
                                lr = 0;
                                this.pictureBox1.Invalidate();
                            }
                        }

                        // Cleared even when there was no drag, so Paint stops drawing any leftover
                        // preview.
                        lr = 0;
                        this.pictureBox1.Invalidate();
                    }
                    else if (editSelect.modeset == 3)
                    {
                        // Only a left drag sets lr to 5, so a right drag in line mode commits
                        // nothing.
                        if (lr == 5)
                        {
                            using (g = Graphics.FromImage(bmp))
                            {
                                g.DrawLine(ppen, shapeX, shapeY, width, height);
                                this.pictureBox1.Image = bmp;
                                lr = 0;
                                this.pictureBox1.Invalidate();
                            }
                        }
                    }

                    // Both edit forms are found by Name after every edit-mode release; if either
                    // is missing, the exception is swallowed.
                    Application.OpenForms["EditGuide"].Show();
                    Application.OpenForms["EditGuide"].Activate();

                    Application.OpenForms["EditSelect"].Show();
                    Application.OpenForms["EditSelect"].Activate();
                }

                GC.Collect();
            }
            catch { }
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            new code().Show();
        }

        /// <summary>
        /// Waits for MS milliseconds while pumping messages. For example, Delay(500) loops until
        /// the clock passes the start time plus 500 ms, then returns the current time. Because
        /// DoEvents runs other handlers during the wait, the method can be re-entered.
        /// </summary>
        private static DateTime Delay(int MS)
        {
            //(1초=1000), (1분=60000)
            DateTime ThisMoment = DateTime.Now;
            TimeSpan duration = new TimeSpan(0, 0, 0, 0, MS);
            DateTime AfterWards = ThisMoment.Add(duration);

            while (AfterWards >= ThisMoment)
            {
                System.Windows.Forms.Application.DoEvents();
                ThisMoment = DateTime.Now;
            }

            return DateTime.Now;
        }

        /// <summary>
        /// Disposing destroys this window and its controls.
        /// </summary>
        private void 이이미지만ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Dispose();
            GC.Collect();
        }

        /// <summary>
        /// Each pass finds one window whose title equals the Text this form sets and sends it
        /// message 0x10. There are at most 50 passes, so at most 50 sends. This window can match as
        /// well, since it carries the same title.
        /// </summary>
        private void 모든이미지ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 50; i++)
            {
                IntPtr popup = FindWindow(null, "WhiteCaptureImagePop");
                if (popup != IntPtr.Zero)
                {
                    SendMessage(popup, 0x10, 0, 0);
                }
            }
            GC.Collect();
        }

        /// <summary>
        /// Full opacity. Each opacity item follows the same pattern: set Opacity, toggle
        /// ShowInTaskbar, then apply the style edit again.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            Opacity = 1;
            // Changing ShowInTaskbar on a form whose handle exists makes WinForms recreate that
            // handle. That rereads CreateParams and drops the earlier style edit, which is why the
            // edit below reads and writes this.Handle afresh.
            ShowInTaskbar = true;
            ShowInTaskbar = false;

            if (Environment.OSVersion.Version < new Version(6, 2))
            {
                WindowStyle nRet = (WindowStyle)GetWindowLong(this.Handle, GWL_STYLE);
                nRet &= ~(WindowStyle.WS_CAPTION | WindowStyle.WS_BORDER);
                nRet |= (WindowStyle.WS_Tans | WindowStyle.WS_BORDER);
                SetWindowLong(this.Handle, GWL_STYLE, (int)nRet);
            }
        }

        /// <summary>
        /// Same sequence as the 100% item, with an opacity of 0.7.
        /// </summary>
        private void toolStripMenuItem3_Click(object sender, EventArgs e)
        {
            Opacity = 0.7;
            ShowInTaskbar = true;
            ShowInTaskbar = false;

            if (Environment.OSVersion.Version < new Version(6, 2))
            {
                WindowStyle nRet = (WindowStyle)GetWindowLong(this.Handle, GWL_STYLE);
                nRet &= ~(WindowStyle.WS_CAPTION | WindowStyle.WS_BORDER);
                nRet |= (WindowStyle.WS_Tans | WindowStyle.WS_BORDER);
                SetWindowLong(this.Handle, GWL_STYLE, (int)nRet);
            }
        }

        /// <summary>
        /// Same sequence, with an opacity of 0.5.
        /// </summary>
        private void toolStripMenuItem4_Click(object sender, EventArgs e)
        {
            Opacity = 0.5;
            ShowInTaskbar = true;
            ShowInTaskbar = false;

            if (Environment.OSVersion.Version < new Version(6, 2))
            {
                WindowStyle nRet = (WindowStyle)GetWindowLong(this.Handle, GWL_STYLE);
                nRet &= ~(WindowStyle.WS_CAPTION | WindowStyle.WS_BORDER);
                nRet |= (WindowStyle.WS_Tans | WindowStyle.WS_BORDER);
                SetWindowLong(this.Handle, GWL_STYLE, (int)nRet);
            }
        }

        /// <summary>
        /// Same sequence, with an opacity of 0.3.
        /// </summary>
        private void toolStripMenuItem5_Click(object sender, EventArgs e)
        {
            Opacity = 0.3;
            ShowInTaskbar = true;
            ShowInTaskbar = false;

            if (Environment.OSVersion.Version < new Version(6, 2))
            {
                WindowStyle nRet = (WindowStyle)GetWindowLong(this.Handle, GWL_STYLE);
                nRet &= ~(WindowStyle.WS_CAPTION | WindowStyle.WS_BORDER);
                nRet |= (WindowStyle.WS_Tans | WindowStyle.WS_BORDER);
                SetWindowLong(this.Handle, GWL_STYLE, (int)nRet);
            }
        }

        private void 그리기_Click(object sender, EventArgs e)
        {
            Hide();
            MessageBox.Show("개발 예정");
        }

        /// <summary>
        /// Toggles TopMost and links it to taskbar visibility: a topmost window is hidden from the
        /// taskbar and a normal one is shown there. Unlike the opacity items, this handler applies
        /// the style edit on every OS version.
        /// </summary>
        private void toolStripMenuItem6_Click(object sender, EventArgs e)
        {
            if(TopMost == true)
            {
                MessageBox.Show("이제 이미지가 다른 창 밑에 있을 수 있습니다.");
                ShowInTaskbar = true;
                TopMost = false;
            }
            else if(TopMost == false)
            {
                MessageBox.Show("이미지가 항상 다른 창 위에 있게 됩니다.");
                ShowInTaskbar = false;
                TopMost = true;
            }

            // The ShowInTaskbar change above recreated the handle, so the style is edited on the
            // new one.
            WindowStyle nRet = (WindowStyle)GetWindowLong(this.Handle, GWL_STYLE);
            nRet &= ~(WindowStyle.WS_CAPTION | WindowStyle.WS_BORDER);
            nRet |= (WindowStyle.WS_Tans | WindowStyle.WS_BORDER);
            SetWindowLong(this.Handle, GWL_STYLE, (int)nRet);
        }

        /// <summary>
        /// Copies pictureBox1.Image, which holds committed edits because it points at bmp after
        /// strokes. Uncommitted previews drawn in Paint are not included.
        /// </summary>
        private void copy_Click(object sender, EventArgs e)
        {
            Clipboard.SetImage(this.pictureBox1.Image);
        }

        private void save_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Reads the naming, folder and format settings from the SaveOpt section of Options.ini in
        /// the startup folder. It then draws the border configured under Teduri onto a copy and
        /// saves that copy. Any exception, such as a missing folder, a bad color value or an
        /// unreadable INI path, goes to the catch, which saves the displayed image to the desktop
        /// instead.
        /// </summary>
        private void 빠른저장ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The capacity of 255 matches the size passed to GetPrivateProfileString, so the
                // native call never writes past the buffer.
                StringBuilder nameFormat = new StringBuilder(255);
                StringBuilder savePath = new StringBuilder(255);
                StringBuilder fileFormat = new StringBuilder(255);

                string name = "Image_Err";
                string format = ".png";

                string p = Application.StartupPath;

                GetPrivateProfileString("SaveOpt", "nameFormat", "", nameFormat, 255, p + "\\Options.ini");
                GetPrivateProfileString("SaveOpt", "savePath", "", savePath, 255, p + "\\Options.ini");
                GetPrivateProfileString("SaveOpt", "fileFormat", "", fileFormat, 255, p + "\\Options.ini");
                // nameFormat 1 and any unknown value give year-month-day-hour-minute-second, 2
                // drops the year and 3 keeps only the time. For example, 3 at 14:03:09 gives
                // "14-03-09". A value of 4 also takes the else branch here and is renamed by the
                // numbering step below.
                if (nameFormat.ToString() == "1")
                {
                    name = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
                }
                else if (nameFormat.ToString() == "2")
                {
                    name = DateTime.Now.ToString("MM-dd-HH-mm-ss");
                }
                else if (nameFormat.ToString() == "3")
                {
                    name = DateTime.Now.ToString("HH-mm-ss");
                }
                else
                {
                    name = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
                }

                // The encoder choice further down reads the same key again, so the extension and
                // the actual encoding always agree.
                if (fileFormat.ToString() == "1")
                {
                    format = ".png";
                }
                else if (fileFormat.ToString() == "2")
                {
                    format = ".jpg";
                }
                else if (fileFormat.ToString() == "3")
                {
                    format = ".bmp";
                }
                else
                {
                    format = ".png";
                }

                // The default target is savePath/name+format. For example, with nameFormat "1" and
                // fileFormat "2" this becomes "<savePath>/2024-01-31-09-05-07.jpg" at that moment.
                // Two saves within the same second produce the same name, and the second
                // overwrites the first.
                string fileLocation = Path.Combine(savePath.ToString(), name + format);

                // The loop counts every file under savePath, subfolders included, and then tries
                // 1, 2, and so on up to FileCount+1 in the top folder only. For example, with
                // 1.png and 3.png present (two files), it tries 1, finds it taken, and picks
                // 2.png. The folder itself can hold at most FileCount files, so one of the
                // FileCount+1 candidates is always free.
                if (nameFormat.ToString() == "4")
                {
                    int FileCount = Directory.GetFiles(savePath.ToString(), "*", SearchOption.AllDirectories).Length;
                    for (int i = 0; i <= FileCount; i++)
                    {
                        int number = i + 1;
                        if (File.Exists(Path.Combine(savePath.ToString(), number.ToString() + format)) == false)
                        {
                            fileLocation = Path.Combine(savePath.ToString(), number.ToString() + format);
                            break;
                        }
                    }
                }

                // The border goes on this copy, so the on-screen image keeps no border.
                Bitmap image = new Bitmap(pictureBox1.Image);

                StringBuilder thickness = new StringBuilder(255);
                GetPrivateProfileString("Teduri", "thickness", "", thickness, 255, Application.StartupPath + @"\Options.ini");

                StringBuilder R = new StringBuilder(255);
                StringBuilder G = new StringBuilder(255);
                StringBuilder B = new StringBuilder(255);
                GetPrivateProfileString("Teduri", "colorR", "", R, 255, Application.StartupPath + @"\Options.ini");
                GetPrivateProfileString("Teduri", "colorG", "", G, 255, Application.StartupPath + @"\Options.ini");
                GetPrivateProfileString("Teduri", "colorB", "", B, 255, Application.StartupPath + @"\Options.ini");

                // Color.FromArgb throws when any component is outside 0 to 255, which sends the
                // save to the desktop fallback.
                int.TryParse(R.ToString(), out int red);
                int.TryParse(G.ToString(), out int green);
                int.TryParse(B.ToString(), out int blue);
                // A missing or non-numeric thickness, colorR, colorG or colorB reads as 0, so a
                // missing thickness means no border. The pen width is twice the thickness, because
                // DrawRectangle at (0,0,Width,Height) centres the stroke on the edge and half of it
                // falls outside the bitmap. For example, a thickness of 3 gives a 6px pen, and
                // about 3px of it stays visible on each side.
                if (int.TryParse(thickness.ToString(), out int borderThickness) && borderThickness != 0)
                {
                    using (Graphics g2 = Graphics.FromImage(image))
                    using (Pen pen = new Pen(Color.FromArgb(red, green, blue), borderThickness * 2))
                    g2.DrawRectangle(pen, 0, 0, image.Width, image.Height);
                }

                if (fileFormat.ToString() == "1")
                {
                    image.Save(fileLocation, System.Drawing.Imaging.ImageFormat.Png);
                }
                else if (fileFormat.ToString() == "2")
                {
                    image.Save(fileLocation, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                else if (fileFormat.ToString() == "3")
                {
                    image.Save(fileLocation, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                else
                {
                    image.Save(fileLocation, System.Drawing.Imaging.ImageFormat.Png);
                }
                // Only the bordered copy is disposed; pictureBox1.Image stays in use.
                image.Dispose();

                // A new check form is shown only after Save has returned without throwing.
                new check().Show();
            }
            catch
            {
                // The fallback saves the displayed image without the border, as PNG, under a fixed
                // desktop name, so each fallback overwrites the one before it. An exception thrown
                // here is not caught by this method.
                MessageBox.Show("저장 경로가 이동 되었거나 삭제 됐습니다.\n설정에서 경로를 다시 지정 해주세요.\n\n이미지는 바탕화면에 저장해두겠습니다. :)");
                string desktopDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                this.pictureBox1.Image.Save(Path.Combine(desktopDir, "저장_경로를_설정_해주세요.png"), ImageFormat.Png);
            }
            GC.Collect();
        }

        /// <summary>
        /// The bordered copy is built before the dialog opens, using the same Teduri settings as
        /// the quick save. It is disposed whether the dialog is confirmed or cancelled, and unlike
        /// the quick save this method has no catch.
        /// </summary>
        private void 다른이름으로저장ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Bitmap image = new Bitmap(pictureBox1.Image);

            StringBuilder thickness = new StringBuilder(255);
            GetPrivateProfileString("Teduri", "thickness", "", thickness, 255, Application.StartupPath + @"\Options.ini");

            StringBuilder R = new StringBuilder(255);
            StringBuilder G = new StringBuilder(255);
            StringBuilder B = new StringBuilder(255);
            GetPrivateProfileString("Teduri", "colorR", "", R, 255, Application.StartupPath + @"\Options.ini");
            GetPrivateProfileString("Teduri", "colorG", "", G, 255, Application.StartupPath + @"\Options.ini");
            GetPrivateProfileString("Teduri", "colorB", "", B, 255, Application.StartupPath + @"\Options.ini");

            int.TryParse(R.ToString(), out int red);
            int.TryParse(G.ToString(), out int green);
            int.TryParse(B.ToString(), out int blue);
            if (int.TryParse(thickness.ToString(), out int borderThickness) && borderThickness != 0)
            {
                using (Graphics g2 = Graphics.FromImage(image))
                using (Pen pen = new Pen(Color.FromArgb(red, green, blue), borderThickness * 2))
                g2.DrawRectangle(pen, 0, 0, image.Width, image.Height);
            }

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "다른 이름으로 저장";
            sfd.DefaultExt = "WhiteCapture_Image.png";
            sfd.Filter = "PNG 이미지 (*.png)|*.png|JPG 이미지 (*.jpg)|*.jpg|비트맵 이미지 (*.bmp)|*.bmp";
            sfd.FilterIndex = 0;

            // The encoder follows the file name's extension (png, jpg, bmp); a name without one of
            // those takes the type of the chosen filter.
            if (sfd.ShowDialog() == DialogResult.OK && sfd.FileName != "")
            {
                string ext = Path.GetExtension(sfd.FileName).ToLower();
                // The filter order png, jpg, bmp matches the types 1, 2 and 3. For example,
                // "shot.jpeg" saves as JPEG, while "shot.gif" with the bmp filter selected saves
                // BMP data under the .gif name.
                int type = ext == ".png" ? 1 : ext == ".jpg" || ext == ".jpeg" ? 2 : ext == ".bmp" ? 3 : sfd.FilterIndex;
                image.Save(sfd.FileName, type == 2 ? ImageFormat.Jpeg : type == 3 ? ImageFormat.Bmp : ImageFormat.Png);
                new check().Show();
            }
            image.Dispose();
            GC.Collect();
        }

        /// <summary>
        /// Starts edit mode for this image unless any EditSelect form is open, whichever image it
        /// belongs to, so only one image is edited at a time. The scan runs backwards over
        /// OpenForms, and the catch ignores errors during the scan.
        /// </summary>
        private void Edit_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                {
                    if (Application.OpenForms[i].Name == "EditSelect")
                    {
                        MessageBox.Show("그리기 모드는 동시 실행할 수 없습니다.");
                        return;
                    }
                }
            }
            catch { }

            // From here on ImageTool_Opening cancels the context menu, and the mouse handlers take
            // their edit branches.
            isEdit = true;
            // editStartImage is a snapshot of the image when editing starts, and the right-button eraser
            // restores from it.
            editStartImage = new Bitmap(pictureBox1.Image);

            // Both edit forms receive this form. The fields set here are the ones MouseDown and
            // MouseMove read for mode, pen size and color.
            editSelect = new EditSelect(this);
            editSelect.Show();

            editGuide = new EditGuide(this);
            editGuide.Show();
        }

        /// <summary>
        /// While editing, the context menu is cancelled, so a right button press can drive erasing
        /// and outline previews instead.
        /// </summary>
        private void ImageTool_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (isEdit == true)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Snapshot taken by Edit_Click, read only by the pen-mode eraser; it is public, so other
        /// forms can reach it.
        /// </summary>
        public Image editStartImage;

        /// <summary>
        /// Both stay null until Edit_Click runs; the edit-mode mouse handlers depend on them.
        /// </summary>
        private EditSelect editSelect = null;
        private EditGuide editGuide = null;

        /// <summary>
        /// Container for designer components, including ImageTool, which is created with this
        /// container and released through it in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Only the designer components are disposed here. Pens, brushes, bmp and editStartImage are not
        /// released by this method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose, not when the call comes from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the form and its context menu. pictureBox1 and the form are both AutoSize, so the
        /// window takes the size of the image. The form's Text is the title that the close-all item
        /// searches for. TransparencyKey makes pixels of exactly DarkOrchid show through as
        /// transparent.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WhiteCaptureImagePop));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.ImageTool = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.삭제 = new System.Windows.Forms.ToolStripMenuItem();
            this.이이미지만ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.모든이미지ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.save = new System.Windows.Forms.ToolStripMenuItem();
            this.빠른저장ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.다른이름으로저장ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.Edit = new System.Windows.Forms.ToolStripMenuItem();
            this.copy = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.투명도 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.ImageTool.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox1.ContextMenuStrip = this.ImageTool;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox1.MinimumSize = new System.Drawing.Size(10, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(10, 10);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
            // 
            // ImageTool
            // 
            this.ImageTool.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.삭제,
            this.save,
            this.Edit,
            this.copy,
            this.toolStripSeparator1,
            this.투명도,
            this.toolStripMenuItem6});
            this.ImageTool.Name = "ImageTool";
            this.ImageTool.ShowImageMargin = false;
            this.ImageTool.Size = new System.Drawing.Size(102, 142);
            this.ImageTool.Opening += new System.ComponentModel.CancelEventHandler(this.ImageTool_Opening);
            // 
            // 삭제
            // 
            this.삭제.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.이이미지만ToolStripMenuItem,
            this.모든이미지ToolStripMenuItem});
            this.삭제.Name = "삭제";
            this.삭제.Size = new System.Drawing.Size(101, 22);
            this.삭제.Text = "삭제";
            // 
            // 이이미지만ToolStripMenuItem
            // 
            this.이이미지만ToolStripMenuItem.Name = "이이미지만ToolStripMenuItem";
            this.이이미지만ToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.이이미지만ToolStripMenuItem.Text = "이 사진만";
            this.이이미지만ToolStripMenuItem.Click += new System.EventHandler(this.이이미지만ToolStripMenuItem_Click);
            // 
            // 모든이미지ToolStripMenuItem
            // 
            this.모든이미지ToolStripMenuItem.Name = "모든이미지ToolStripMenuItem";
            this.모든이미지ToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.모든이미지ToolStripMenuItem.Text = "모든 사진";
            this.모든이미지ToolStripMenuItem.Click += new System.EventHandler(this.모든이미지ToolStripMenuItem_Click);
            // 
            // save
            // 
            this.save.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.빠른저장ToolStripMenuItem,
            this.다른이름으로저장ToolStripMenuItem1});
            this.save.Name = "save";
            this.save.Size = new System.Drawing.Size(101, 22);
            this.save.Text = "저장";
            this.save.Click += new System.EventHandler(this.save_Click);
            // 
            // 빠른저장ToolStripMenuItem
            // 
            this.빠른저장ToolStripMenuItem.Name = "빠른저장ToolStripMenuItem";
            this.빠른저장ToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.빠른저장ToolStripMenuItem.Text = "빠른 저장";
            this.빠른저장ToolStripMenuItem.Click += new System.EventHandler(this.빠른저장ToolStripMenuItem_Click);
            // 
            // 다른이름으로저장ToolStripMenuItem1
            // 
            this.다른이름으로저장ToolStripMenuItem1.Name = "다른이름으로저장ToolStripMenuItem1";
            this.다른이름으로저장ToolStripMenuItem1.Size = new System.Drawing.Size(178, 22);
            this.다른이름으로저장ToolStripMenuItem1.Text = "다른 이름으로 저장";
            this.다른이름으로저장ToolStripMenuItem1.Click += new System.EventHandler(this.다른이름으로저장ToolStripMenuItem1_Click);
            // 
            // Edit
            // 
            this.Edit.Name = "Edit";
            this.Edit.Size = new System.Drawing.Size(101, 22);
            this.Edit.Text = "편집";
            this.Edit.Click += new System.EventHandler(this.Edit_Click);
            // 
            // copy
            // 
            this.copy.Name = "copy";
            this.copy.Size = new System.Drawing.Size(101, 22);
            this.copy.Text = "복사";
            this.copy.Click += new System.EventHandler(this.copy_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(98, 6);
            // 
            // 투명도
            // 
            this.투명도.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem4,
            this.toolStripMenuItem5});
            this.투명도.Name = "투명도";
            this.투명도.Size = new System.Drawing.Size(101, 22);
            this.투명도.Text = "투명도";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(105, 22);
            this.toolStripMenuItem2.Text = "100%";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(105, 22);
            this.toolStripMenuItem3.Text = "70%";
            this.toolStripMenuItem3.Click += new System.EventHandler(this.toolStripMenuItem3_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(105, 22);
            this.toolStripMenuItem4.Text = "50%";
            this.toolStripMenuItem4.Click += new System.EventHandler(this.toolStripMenuItem4_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(105, 22);
            this.toolStripMenuItem5.Text = "30%";
            this.toolStripMenuItem5.Click += new System.EventHandler(this.toolStripMenuItem5_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(101, 22);
            this.toolStripMenuItem6.Text = "항상 위에";
            this.toolStripMenuItem6.Click += new System.EventHandler(this.toolStripMenuItem6_Click);
            // 
            // WhiteCaptureImagePop
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(10, 10);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1, 1);
            this.Name = "WhiteCaptureImagePop";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WhiteCaptureImagePop";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.DarkOrchid;
            this.Load += new System.EventHandler(this.ImagePop_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ImageTool.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStripMenuItem 삭제;
        private System.Windows.Forms.ToolStripMenuItem 투명도;
        private System.Windows.Forms.ToolStripMenuItem 이이미지만ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 모든이미지ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
        /// <summary>
        /// Public, so other forms can reach the displayed image and its control.
        /// </summary>
        public System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem copy;
        private System.Windows.Forms.ToolStripMenuItem save;
        private System.Windows.Forms.ToolStripMenuItem 빠른저장ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 다른이름으로저장ToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem Edit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Public so other forms can reach the context menu; it is attached to pictureBox1 and is
        /// blocked during edit mode by ImageTool_Opening.
        /// </summary>
        public System.Windows.Forms.ContextMenuStrip ImageTool;
    }
}
