/*
 * Builds argument strings for flags such as -ask, -pluginconfig, -tasks and -subtask, and passes
 * each one to CommonUtil.cmd with Constant.RENDER_CMD. getTaskId and subTask first call isClientOk
 * and continue only when its trimmed result is "0"; otherwise they return "-777". In those two
 * methods any exception becomes "-99". Quoted values go through escapeArg before they are added.
 */
using System;
namespace Garnonex
{
    /// <summary>
    /// Ask Client
    /// </summary>
    class AskClient
    {
        public static string isClientOk()
        {
            CommonUtil.printToMax("_______isClientOk______");
            string arg = " -ask ";
            CommonUtil.printToMax(Constant.RENDER_CMD + " " + arg);
            return CommonUtil.cmd(Constant.RENDER_CMD, arg);
        }

        private static string escapeArg(string value)
        {
            // Null becomes an empty string, and each double quote gets a backslash, so a"b stays
            // inside its surrounding quotes as a\"b.
            return (value ?? "").Replace("\"", "\\\"");
        }

        public static string askProjectCfg(string projectId,string maxVersion)
        {
            string arg = "-pluginconfig \"" + escapeArg(projectId) + "\" \"" + escapeArg(maxVersion) + "\"";
            return CommonUtil.cmd(Constant.RENDER_CMD, arg);
        }

        public static string getTaskId(int taskCount, string projectId)
        {
            try
            {
                if (!("0".Equals(isClientOk().Trim())))
                {
                    return "-777";
                }

                CommonUtil.printToMax("_______getTaskId______");
                // For example, taskCount 3 and projectId P1 give -tasks 3 "P1".
                string arg = " -tasks " + taskCount + " \"" + escapeArg(projectId) + "\"";
                CommonUtil.printToMax(Constant.RENDER_CMD + " " + arg);

                string ret = CommonUtil.cmd(Constant.RENDER_CMD, arg);
                CommonUtil.printToMax(ret);
                return ret;
            }
            catch (Exception)
            {
                CommonUtil.printToMax("-----Subtask Failed-----");
                return "-99";
            }
            

        }

        public static string subTask(string taskId)
        {
            try
            {
                if (!("0".Equals(isClientOk().Trim())))
                {
                    return "-777";
                }

                string arg = " -subtask \"" + escapeArg(taskId) + "\" 2";
                
                string ret = CommonUtil.cmd(Constant.RENDER_CMD, arg);
                CommonUtil.printToMax(ret);

                CommonUtil.printToMax("-----Subtask End-----");
                // Returns "0" whatever cmd returned, since that output is only printed.
                return "0";
            }
            catch (Exception)
            {
                CommonUtil.printToMax("-----Subtask Failed-----");
                return "-99";
            }
        }
    }
}
