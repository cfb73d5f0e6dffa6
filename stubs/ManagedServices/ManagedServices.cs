// Stands in for 3ds Max's ManagedServices assembly, which only 3ds Max ships. It holds only the
// members that Garnonex calls; there is no Max here, so MAXScript goes to standard output.
namespace ManagedServices
{
    using System;
    using System.IO;
    using System.Windows;

    public static class MaxscriptSDK
    {
        /// <summary>Writes the MAXScript as Max's listener would take it, and reports success.</summary>
        public static bool ExecuteMaxscriptCommand(string command)
        {
            Console.WriteLine(command);
            return true;
        }
    }

    public static class AppSDK
    {
        /// <summary>There is no Max main window here.</summary>
        public static IntPtr GetMaxHWND()
        {
            return IntPtr.Zero;
        }

        public static void ConfigureWindowForMax(Window window)
        {
        }
    }

    public static class PathSDK
    {
        public enum DirectoryID
        {
            MAXStartupScripts
        }

        /// <summary>Max's folders stand in a "scripts" folder beside the running program.</summary>
        public static string GetDirectoryPath(DirectoryID id)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts", "startup");
        }
    }
}
