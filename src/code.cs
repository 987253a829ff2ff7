using System.Windows.Forms;

namespace WhiteCapture
{
    //toolStripMenuItem1_Click 에서만 만들어지는 창(메뉴에 연결되어 있지 않음)
    public class code : Form
    {
        public code()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // code
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Name = "code";
            this.Text = "code";
            this.ResumeLayout(false);

        }
    }
}
