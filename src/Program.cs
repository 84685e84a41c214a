using System;
using System.Windows.Forms;

namespace FenleTro
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Runs until MainForm closes; its FormClosing handler kills the engine process.
            Application.Run(new MainForm());
        }
    }
}
