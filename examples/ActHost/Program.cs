using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Act.UI;

namespace ActHost
{
    /// <summary>
    /// Does the contact manager's part and no more: it creates the host window, loads the
    /// plug-in, logs on, opens the contact detail view and runs until the window is closed;
    /// then it logs off and unloads the plug-in.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: ActHost <pad> <user> <password> [<plug-in assembly>]");
                return 2;
            }
            string pluginPath = args.Length > 3 ? args[3]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WorldCardPlugin.dll");

            ActApplication application = new ActApplication();
            IPlugin plugin = LoadPlugin(pluginPath);
            plugin.OnLoad(application);
            application.LogOn(args[0], args[1], args[2]);
            application.ShowView(ActApplication.ContactDetailView);
            Console.WriteLine("Logged on to {0}; close the window to log off.", args[0]);

            Application.Run(application);

            application.LogOff();
            plugin.OnUnLoad();
            Console.WriteLine("Logged off; the plug-in is unloaded.");
            return 0;
        }

        /// <summary>
        /// Creates the first class of the assembly that implements IPlugin.
        /// </summary>
        private static IPlugin LoadPlugin(string path)
        {
            foreach (Type type in Assembly.LoadFrom(path).GetTypes())
            {
                if (typeof(IPlugin).IsAssignableFrom(type) && !type.IsAbstract)
                    return (IPlugin)Activator.CreateInstance(type);
            }
            throw new ArgumentException("No plug-in in " + path);
        }
    }
}
