using System.Drawing;
using System.Windows.Forms;

namespace WhiteCapture
{
    //live=0: 캡처 모드 아래에 깔리는 멈춘 화면
    public class NoLive : Form
    {
        public NoLive(CaptureMode cmode)
        {
            InitializeComponent();
            pictureBox1.Image = new Bitmap(cmode.bmp); //캡처 모드가 원본을 바로 지우므로 복사해 둠
            Location = cmode.Location;
            ClientSize = cmode.ClientSize;
        }

        private PictureBox pictureBox1;

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // NoLive
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "NoLive";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "NoLive";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
