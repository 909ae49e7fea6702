/*
 * The program's start: opens the welcome window and runs until Quit.
 */
namespace BriveLor {
    using System;
    using System.Windows.Forms;
    using BriveLor.View;

    static class Program {
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new WelcomeView());
        }
    }
}
