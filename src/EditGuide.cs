using System;
using System.Drawing;
using System.Windows.Forms;

namespace WhiteCapture
{
    //편집: 펜 굵기와 색, 그리는 방법 안내
    public class EditGuide : Form
    {
        public Color cl = Color.Red;

        public EditGuide(WhiteCaptureImagePop pop)
        {
            InitializeComponent();
            Location = new Point(pop.Right + 95, pop.Top);
        }

        private void color_Click(object sender, EventArgs e)
        {
            using (var dialog = new ColorDialog())
            {
                dialog.Color = cl;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    cl = dialog.Color;
                    color.BackColor = cl;
                }
            }
        }

        public TrackBar pensize;
        private Button color;
        private Label label1;

        private void InitializeComponent()
        {
            this.pensize = new System.Windows.Forms.TrackBar();
            this.color = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pensize)).BeginInit();
            this.SuspendLayout();
            // 
            // pensize
            // 
            this.pensize.Location = new System.Drawing.Point(5, 5);
            this.pensize.Maximum = 50;
            this.pensize.Minimum = 1;
            this.pensize.Name = "pensize";
            this.pensize.Size = new System.Drawing.Size(200, 45);
            this.pensize.TabIndex = 0;
            this.pensize.TickFrequency = 5;
            this.pensize.Value = 10;
            // 
            // color
            // 
            this.color.BackColor = System.Drawing.Color.Red;
            this.color.Location = new System.Drawing.Point(210, 5);
            this.color.Name = "color";
            this.color.Size = new System.Drawing.Size(60, 30);
            this.color.TabIndex = 1;
            this.color.Text = "색";
            this.color.UseVisualStyleBackColor = false;
            this.color.Click += new System.EventHandler(this.color_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(5, 55);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(265, 60);
            this.label1.TabIndex = 2;
            this.label1.Text = "좌클릭 드래그: 그리기\r\n펜: 우클릭 드래그로 지우기\r\n사각형: 좌클릭 드래그 채우기, 우클릭 드래그 테두리";
            // 
            // EditGuide
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(275, 120);
            this.Controls.Add(this.pensize);
            this.Controls.Add(this.color);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "EditGuide";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "펜 굵기, 색";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pensize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
