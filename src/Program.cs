/*
 * Starts the tray application: it checks that two libraries sit next to the executable, allows
 * only one running instance, and runs FrmMain with the optional Wrench login name.
 */
using System;
using System.Windows.Forms;
using Shared;
using System.IO;


namespace WIND
{
    static class Program
    {
        [STAThread]
        static void Main(string[] sArgs)
        {
            // Application.StartupPath is the folder of the executable; if either file is missing,
            // the program stops before any form is created.
            if (!File.Exists(Application.StartupPath + "\\Interop.IWshRuntimeLibrary.dll") || !File.Exists(Application.StartupPath + "\\Shared.dll"))
            {
                MessageBox.Show("Component dlls missing.", "WIND",MessageBoxButtons.OK,MessageBoxIcon.Error);
                return;
            }
            
            // A second instance only gets the message box below.
            if (ProcessChecker.IsOnlyProcess("TEST"))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false); 
                FrmMain fm = new FrmMain();
                // This sets iCheckMailOn to 1 for the first alert check. AlertingMessages resets
                // it to -1 after every run.
                fm.iStartUp = 1;
                // Only the first argument is used; any further arguments are ignored.
                if (sArgs != null)
                {
                    if (sArgs.Length > 0)
                    {
                        fm.WRENCHLOGINNAME = sArgs[0];
                    }
                }
                // Blocks until the form closes.
                Application.Run(fm);
            }
            else
            {
                MessageBox.Show("Application is alreay running.", "WIND", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

    }
}
