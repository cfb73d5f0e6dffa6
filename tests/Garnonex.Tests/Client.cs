using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The tests share the client's settings file, the marker file and the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garnonex.Tests
{
    /// <summary>
    /// Writes the settings file for the stand-in render client once, with stubs/write-settings.sh,
    /// and gives the tests a folder of their own and the console's output.
    /// </summary>
    static class Client
    {
        public const string SettingsFile = "/usr/share/BriroRo/BriroroVFX/local/env-pic.ini";

        static Client()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "write-settings.sh")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            Process.Start("bash", Path.Combine(root, "stubs", "write-settings.sh")).WaitForExit();
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "garnonex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static SubmitMax StartedSubmitMax()
        {
            SubmitMax submitMax = new SubmitMax();
            submitMax.initCon();
            return submitMax;
        }

        public static string Console(Action action)
        {
            TextWriter console = System.Console.Out;
            StringWriter output = new StringWriter();
            System.Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
