using System;
using System.Drawing;
using System.Windows.Forms;

namespace WhiteCapture
{
    //편집: 그리기 도구 선택(펜, 사각형, 선, 완료)
    public class EditSelect : Form
    {
        private WhiteCaptureImagePop pop;
        public int modeset = 1; //1 펜, 2 사각형, 3 선

        public EditSelect(WhiteCaptureImagePop _pop)
        {
            InitializeComponent();
            pop = _pop;
            Location = new Point(pop.Right + 5, pop.Top);
        }

        private void pen_Click(object sender, EventArgs e)
        {
            modeset = 1;
        }

        private void shape_Click(object sender, EventArgs e)
        {
            modeset = 2;
        }

        private void line_Click(object sender, EventArgs e)
        {
            modeset = 3;
        }

        private void finish_Click(object sender, EventArgs e)
        {
            Close();
        }

        //편집이 끝나면 사진의 메뉴를 다시 쓸 수 있게 함
        private void EditSelect_FormClosed(object sender, FormClosedEventArgs e)
        {
            pop.isEdit = false;
            if (Application.OpenForms["EditGuide"] != null)
            {
                Application.OpenForms["EditGuide"].Close();
            }
        }

        private Button pen;
        private Button shape;
        private Button line;
        private Button finish;

        private void InitializeComponent()
        {
            this.pen = new System.Windows.Forms.Button();
            this.shape = new System.Windows.Forms.Button();
            this.line = new System.Windows.Forms.Button();
            this.finish = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pen
            // 
            this.pen.Location = new System.Drawing.Point(5, 5);
            this.pen.Name = "pen";
            this.pen.Size = new System.Drawing.Size(70, 30);
            this.pen.TabIndex = 0;
            this.pen.Text = "펜";
            this.pen.Click += new System.EventHandler(this.pen_Click);
            // 
            // shape
            // 
            this.shape.Location = new System.Drawing.Point(5, 40);
            this.shape.Name = "shape";
            this.shape.Size = new System.Drawing.Size(70, 30);
            this.shape.TabIndex = 1;
            this.shape.Text = "사각형";
            this.shape.Click += new System.EventHandler(this.shape_Click);
            // 
            // line
            // 
            this.line.Location = new System.Drawing.Point(5, 75);
            this.line.Name = "line";
            this.line.Size = new System.Drawing.Size(70, 30);
            this.line.TabIndex = 2;
            this.line.Text = "선";
            this.line.Click += new System.EventHandler(this.line_Click);
            // 
            // finish
            // 
            this.finish.Location = new System.Drawing.Point(5, 110);
            this.finish.Name = "finish";
            this.finish.Size = new System.Drawing.Size(70, 30);
            this.finish.TabIndex = 3;
            this.finish.Text = "완료";
            this.finish.Click += new System.EventHandler(this.finish_Click);
            // 
            // EditSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(80, 145);
            this.Controls.Add(this.pen);
            this.Controls.Add(this.shape);
            this.Controls.Add(this.line);
            this.Controls.Add(this.finish);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "EditSelect";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "그리기";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EditSelect_FormClosed);
            this.ResumeLayout(false);

        }
    }
}
