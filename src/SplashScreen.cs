using System;
using System.Windows.Forms;

namespace RalraLor
{
    /// <summary>
    /// Borderless start window with the splash picture and a text line. A click closes it, and
    /// OnExit is raised once it has closed.
    /// </summary>
    public partial class SplashScreen : Form
    {
        public delegate void OnExitHandler(object source);

        public event OnExitHandler OnExit;

        public SplashScreen()
        {
            InitializeComponent();
            pictureBox_splash.Image = Properties.Resources.splash;
        }

        public void SetText(string text)
        {
            label_text.Text = text;
        }

        private void SplashScreen_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void SplashScreen_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (OnExit != null)
            {
                OnExit(this);
            }
        }
    }
}
