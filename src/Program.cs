/*
 * Entry point: logs startup, configures .NET Remoting from the application's config file, moves
 * the working directory up one level and runs MainForm.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Remoting;

namespace RestoreOwners
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Helper.Log("Starting...");

            RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, true);
            // From here on, relative paths resolve against the parent of the starting directory.
            Directory.SetCurrentDirectory("..");

            Helper.Log("Configured remoting and current directory");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Helper.Log("Loading Main Form...");
            Application.Run(new MainForm());
        }
    }
}
