/*
 * Displays a fixed-size 300 by 80 borderless window, centred on the screen, whose only control is
 * a label filling it with a centred wait message; Exit closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NewInsManager_On
{
    public class ScreenWait : Form
    {
        public ScreenWait()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 80);
            Controls.Add(new Label
            {
                Text = "잠시만 기다려주세요...",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter
            });
        }

        public void Exit()
        {
            Close();
        }
    }
}
