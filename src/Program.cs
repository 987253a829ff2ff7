using System;
using System.Windows.Forms;

namespace WhiteCapture
{
    internal static class Program
    {
        /// <summary>
        /// 프로그램 시작점: 메인 창을 띄우고 핫키를 기다립니다.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Main());
        }
    }
}
