/*
 * Starts the Windows Forms app: enables visual styles, selects GDI text rendering, then runs
 * MainForm until that form closes.
 */
using System;
using System.Windows.Forms;

namespace NorsaTec
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
