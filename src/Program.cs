/*
 * Turns on visual styles, keeps GDI text rendering as the default, then runs Form_main on an STA
 * thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace RalraLor
{
    static class Program
    {
        /// <summary>
        /// Główny punkt wejścia dla aplikacji.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form_main());
        }
    }
}
