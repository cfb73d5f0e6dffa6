/*
 * Helpers for logging into the 3ds Max listener, comparing version strings and running a console
 * program to capture its output. printToMax prints only when a marker file exists on drive C, so
 * creating that file switches logging on. cmd logs its own command line that way, starts the
 * process with no window and returns what it wrote to standard output.
 */
namespace Garnonex
{
    using ManagedServices;
    using System;
    using System.Diagnostics;
    using System.IO;

    internal class CommonUtil
    {
        public static void printToMax(String str)
        {
            String tmpFile="c:/briroro.txt";
            if(!File.Exists(tmpFile)){
                return;
            }
            Console.WriteLine(str);
            // Backslashes are escaped first so the escapes added after them are not doubled.
            // Percent signs are escaped because MAXScript format treats them as placeholders. A
            // null string prints as an empty line.
            String escaped = (str ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("%", "\\%");
            MaxscriptSDK.ExecuteMaxscriptCommand("format \"" + escaped + "\n\"");
        }    

        public String listen_abort()
        {
            return "end_____";
        }

     

        /* 比较版本大小, 大于返回1 小于返回-1 等于返回0 */
        public int compareVersion(string AsVer1, string AsVer2)
        {
            // System.Version needs at least major.minor, so "2018" throws ArgumentException. Parts
            // compare numerically, so comparing "1.10" with "1.9" returns 1.
            Version lver = new Version(AsVer1);
            Version rver = new Version(AsVer2);
            if (lver > rver)
            {
                return 1;
            }
            else if (lver < rver)
            {
                return -1;
            }
            else
            {
                return 0;
            }

        }

        public static String cmd(String exe, String arg)
        {
            printToMax(exe + " " + arg);
            Process p = new Process();
            //设置要启动的应用程序  
            p.StartInfo.FileName = exe;
            p.StartInfo.Arguments = arg;
            p.StartInfo.UseShellExecute = false;

            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.RedirectStandardOutput = true;

            p.Start();

            // The output is read to the end before WaitForExit so the child cannot stall on a full
            // stdout pipe. Standard error is not redirected.
            String output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();

            p.Close();
            return output;
        }
    }
}
