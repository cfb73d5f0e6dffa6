/*
 * Holds process-wide settings loaded from an env-pic.ini file under the common application data
 * folder. init copies the UserEnv section into static fields and turns backslashes in the paths
 * into forward slashes. It also derives a user bucket and the rendercmd.exe path, and picks
 * display labels from the agent key. FileUtil and SubmitMax read these fields, so init must have
 * succeeded before their paths and ids mean anything. If the file is missing, init returns false
 * and leaves every field as it was, which is null on a first call.
 */
namespace Garnonex
{
    using System;
    using System.IO;

    internal class Constant
    {
        public static String RENDER_CMD;
        public static String USER_ID;//用户Id
        public static String PRE_USER_ID;
        public static String USER_NAME;//用户名
        public static String INSTALL_DIR;//安装目录
        public static String APP_FILE_PATH;
        public static String PLUGIN_DIR;
        public static String PROJECT_DIR;
        public static String GUY_VERSION;
        public static String SKIP_UPLOAD;
        public static String ZONE;
        public static String PLATFORM;
        public static String STORAGE_TEXTURE;
        public static String AGENT;
        public static String AGENT_ROLLOUT_NAME;
        public static String AGENT_OUTPUT;
        public static String AGENT_LABEL;
        public static String AGENT_TIPS;

      
        public static Boolean init()
        {
            Console.WriteLine("--------------getinfo---------");

            //渲染客户端的默认安装路径
            String appdataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);

            String envIni = appdataPath + "\\\\BriroRo\\\\BriroroVFX\\\\local\\\\env-pic.ini";

            CommonUtil.printToMax("envIni:" + envIni);

            if (File.Exists(envIni))
            {
                CommonUtil.printToMax("envini exists");

                USER_ID = Ini.ReadValue("UserEnv", "userid", envIni);
                // Integer division rounds the user id down to a multiple of 500: with userid 1234,
                // 1234/500 is 2 and 2*500 gives "1000". A non-numeric id makes Convert.ToInt32
                // throw, so init ends with an exception instead of returning false.
                PRE_USER_ID = (Convert.ToInt32(USER_ID) / 500 * 500).ToString();
                USER_NAME = Ini.ReadValue("UserEnv", "username", envIni);
                INSTALL_DIR = Ini.ReadValue("UserEnv", "installdir", envIni).Replace("\\", "/");
                APP_FILE_PATH = Ini.ReadValue("UserEnv", "appfilepath", envIni).Replace("\\", "/");
                PLUGIN_DIR = Ini.ReadValue("UserEnv", "plugindir", envIni).Replace("\\", "/");
                // Trailing backslashes are trimmed before the separators are converted, so
                // "D:\proj\" becomes "D:/proj". Callers can then append "\" plus a task id without
                // doubling the separator.
                PROJECT_DIR = Ini.ReadValue("UserEnv", "projectdir", envIni).TrimEnd("\\".ToCharArray()).Replace("\\", "/");
                GUY_VERSION = Ini.ReadValue("UserEnv", "guyversion", envIni);
                SKIP_UPLOAD = Ini.ReadValue("UserEnv", "skipupload", envIni);
                ZONE = Ini.ReadValue("UserEnv", "zone", envIni);
                PLATFORM = Ini.ReadValue("UserEnv", "platform", envIni);
                STORAGE_TEXTURE = Ini.ReadValue("UserEnv", "storage_texture", envIni);
                AGENT = Ini.ReadValue("UserEnv", "agent", envIni);
                // Built from the already-normalised install dir, so the result uses forward
                // slashes throughout.
                RENDER_CMD = INSTALL_DIR + "/rendercmd.exe";
                // Agent names match exactly and case-sensitively. Each recognised name sets four
                // display strings together.
                if (AGENT != null && AGENT.Equals("partner-linecg"))
                {
                    AGENT_ROLLOUT_NAME = "合作方甲 - PARTNER-A.EXAMPLE";
                    AGENT_OUTPUT = "PartnerA";
                    AGENT_LABEL = "合作方甲";
                    AGENT_TIPS = "合作方甲提示";
                    CommonUtil.printToMax("Agent:" + AGENT);
                }
                else if (AGENT != null && AGENT.Equals("partner-oumo"))
                {
                    AGENT_ROLLOUT_NAME = "合作方乙 - PARTNER-B.EXAMPLE";
                    AGENT_OUTPUT = "合作方乙";
                    AGENT_LABEL = "合作方乙";
                    AGENT_TIPS = "合作方乙提示";
                    CommonUtil.printToMax("Agent:" + AGENT);
                }
                else if(AGENT != null && AGENT.Equals("partner-3d66")){
                    AGENT_ROLLOUT_NAME = "合作方丙 - PARTNER-C.EXAMPLE ";
                    AGENT_OUTPUT = "partnerc";
                    AGENT_LABEL = "合作方丙";
                    AGENT_TIPS = "合作方丙提示";
                    CommonUtil.printToMax("Agent:" + AGENT);
                }
                else
                {
                    // Any unrecognised or missing agent value is overwritten here, so AGENT never
                    // keeps the raw ini value in this branch.
                    AGENT = "示例平台";
                    AGENT_ROLLOUT_NAME = "示例平台 - SERVICE.EXAMPLE";
                    AGENT_OUTPUT = "Briroro";
                    AGENT_LABEL = "示例平台";
                    AGENT_TIPS = "示例平台提示";
                }

              
                CommonUtil.printToMax("\r\n\r\n----------Constant---------");
                CommonUtil.printToMax("UserId:" + USER_ID);
                CommonUtil.printToMax("UserName:" + USER_NAME);
                CommonUtil.printToMax("InstallDir:" + INSTALL_DIR);
                CommonUtil.printToMax("PluginDir:" + PLUGIN_DIR);
                CommonUtil.printToMax("ProjectDir:" + PROJECT_DIR);
                CommonUtil.printToMax("GUY_VERSION:" + GUY_VERSION);
                CommonUtil.printToMax("SKIP_UPLOAD:" + SKIP_UPLOAD);
                CommonUtil.printToMax("ZONE:" + ZONE);
                CommonUtil.printToMax("PLATFORM:" + PLATFORM);
                CommonUtil.printToMax("STORAGE_TEXTURE:" + STORAGE_TEXTURE);
                CommonUtil.printToMax("RENDER_CMD:" + RENDER_CMD);
                CommonUtil.printToMax("----------------------------\r\n\r\n");
                return true;
            }
            else
            {
        
                // No fields are cleared on this path; values from an earlier successful call stay
                // in place.
                return false;
            }
        }

    }
}
