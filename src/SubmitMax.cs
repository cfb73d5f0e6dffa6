/*
 * Submits a 3ds Max scene to the render client as one task per camera. subTask reads the camera
 * list from a template render config and asks the client for that many task ids through
 * createTask. It packs the scene once with 7-Zip into the first task's folder. For each task it
 * then copies the template to render.cfg and fills it through writeRenderCfg, writeUploadCfg and
 * writePluginCfg. Before each submission it reloads Constant to detect an account or platform
 * change, and it returns a coded summary of each task's outcome.
 */
namespace Garnonex
{
    using ManagedServices;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;

    internal class SubmitMax
    {
        private String maxFile;
        private Project currentProject;

        internal Project CurrentProject
        {
            get { return currentProject; }
            set { currentProject = value; }
        }
        private List<Project> projectList;

        internal List<Project> ProjectList
        {
            get { return projectList; }
            set { projectList = value; }
        }
        private String[] projectNameList;

        public String MaxFile
        {
            get { return maxFile; }
            set { maxFile = value; }
        }

        public String[] ProjectNameList
        {
            get { return projectNameList; }
            set { projectNameList = value; }
        }

        /// <summary>
        /// The result of Constant.init is discarded, so a missing env file is not reported here.
        /// </summary>
        public String initCon()
        {
            Constant.init();
            return "";
        }

        public String print(String str)
        {

            Console.WriteLine(str);
            Console.Write(str);

            return str;
        }

        public String analysePath(String file)
        {
            return FileUtil.analysePath(MaxFile, file);

        }

        private void writePluginCfg(String taskId, Dictionary<String, String> picPluginDict)
        {
            FileUtil.writePluginCfg(taskId, picPluginDict);
        }



        /// <summary>
        /// Runs 7-Zip's "a" command at compression level 3; -ssw also packs files that are open for
        /// writing. For "D:/s/a.max" and task 101 the archive is PROJECT_DIR\101\a.max.7z. The path
        /// is returned even if 7-Zip failed, so subTask checks that it exists.
        /// </summary>
        public String packMax(String maxFile, String taskId)
        {
            CommonUtil.printToMax("_______packMax______");
            String cmdPath = Constant.INSTALL_DIR + "\\module\\bin\\windows-32-msvc2012\\7z.exe";

            cmdPath = cmdPath.Replace("\\", "/");
            String maxFileName = Path.GetFileName(maxFile);

            String maxZip = Constant.PROJECT_DIR + "\\" + taskId + "\\" + maxFileName + ".7z";

            String argument = " a \"" + maxZip + "\" \"" + maxFile + "\"   -mx3 -ssw ";

            CommonUtil.cmd(cmdPath, argument);
            return maxZip;
        }

        /// <summary>
        /// On success, returns the ids in client order, e.g. "101,102" gives two entries. On
        /// failure, returns one code: "-777" for no reply or an id below 1, "-555" for the wrong
        /// number of ids, or "-666" when parsing or creating a folder throws.
        /// </summary>
        public List<String> createTask(int taskCount)
        {
            String taskIdStr = AskClient.getTaskId(taskCount, "0");
            if (taskIdStr == null || taskIdStr.Trim().Equals(""))
            {
                List<String> list = new List<string>();

                list.Add("-777");
                //连接客户端失败
                return list;
            }
            CommonUtil.printToMax("taskIdStr____" + taskIdStr);

            String[] taskArray = taskIdStr.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            if (taskArray.Length != taskCount)
            {
                List<String> list = new List<string>();

                list.Add("-555");

                return list;
            }

            try
            {
                foreach (String taskId in taskArray)
                {
                    // Ids are checked and folders created in order, so an error partway through
                    // leaves the earlier task folders in place.
                    int parsedTaskId = Convert.ToInt32(taskId);
                    if (parsedTaskId < 1)
                    {
                        List<String> list = new List<string>();
                        //通用异常
                        list.Add("-777");
                        return list;
                    }
                    String taskIdDir = Constant.PROJECT_DIR + "\\" + taskId;
                    if (!Directory.Exists(taskIdDir))
                    {
                        Directory.CreateDirectory(taskIdDir);
                    }
                }

            }
            catch
            {
                List<String> list = new List<string>();

                //数据转换异常

                list.Add("-666");
                return list;
            }

            return new List<String>(taskArray);
        }

        /// <summary>
        /// Stamps fixed project keys and the current Constant values into the task's render.cfg,
        /// then records this task's camera and the scene archive path.
        /// </summary>
        public void writeRenderCfg(String maxFile, String maxZip, String renderCfg, String taskId, String renderableTaskCamera, String oldRenderableCamera)
        {

            Ini.Write("common", "project", "max", renderCfg);
            Ini.Write("common", "projectid", "0", renderCfg);
            Ini.Write("common", "projectsymbol", "defaultProject", renderCfg);
            Ini.Write("common", "cgsoftname", "max", renderCfg);
            Ini.Write("common", "taskid", taskId, renderCfg);
            Ini.Write("common", "guyversion", Constant.GUY_VERSION, renderCfg);
            Ini.Write("common", "skipupload", Constant.SKIP_UPLOAD, renderCfg);
            Ini.Write("common", "zone", Constant.ZONE, renderCfg);
            Ini.Write("common", "userid", Constant.USER_ID, renderCfg);
            Ini.Write("common", "platform", Constant.PLATFORM, renderCfg);
            Ini.Write("common", "subfrom", "3dsmax", renderCfg);

            String sceneFileName = Path.GetFileNameWithoutExtension(maxFile);


            // An existing output folder gets a per-task subfolder: "E:\out\" with task 101 and
            // scene "a" becomes "E:\out\101_a\". The stored value must already end with a
            // separator.
            String locationOutput = Ini.ReadValue("common", "locationoutput", renderCfg);
    

            if(locationOutput!=null&&locationOutput!="")
            {


                locationOutput = locationOutput + taskId + "_" + sceneFileName + "\\";

                Ini.Write("common", "locationoutput", locationOutput, renderCfg);


            }



            // The full original camera list is kept beside the single camera this task renders.
            Ini.Write("renderSettings", "oldRenderableCamera", oldRenderableCamera, renderCfg);
            Ini.Write("renderSettings", "renderablecamera", renderableTaskCamera, renderCfg);

            String writePath = FileUtil.analysePath(maxFile, maxFile);



            // Unlike upload.list, the local zip path is written here exactly as packMax built it.
            Ini.Write("texture", "path0", maxZip + ">>" + writePath + ".7z", renderCfg);
            Ini.Write("client", "storage_texture", Constant.STORAGE_TEXTURE, renderCfg);
        }

        public void writeUploadCfg(String taskId, String uploadListFile, String maxFile, String maxZip, Dictionary<String, String> textureDict)
        {
            CommonUtil.printToMax("writeUploadCfg");
            FileUtil.writeUploadCfg(taskId, uploadListFile, maxFile, maxZip, textureDict);
        }

        public String valid()
        {


            return "";

        }

        /// <summary>
        /// Registers two macroScripts in the running 3ds Max session. One loads submit_max.mse from
        /// the scripts folder and shows a message box if that fails; the other opens the service
        /// page in a browser.
        /// </summary>
        public String macro()
        {
            String submitMacro="macroScript 发布任务 category:AgentName (\n" +
                " try filein (getDir #scripts + \"\\Garnonex\\submit_max.mse\") catch messagebox \"加载失败，请重新安装插件！\" title:\"示例平台\" \n" +
                ")";
            String clientMacro = "macroScript 运行客户端 category:AgentName (\n"+
                " shellLaunch \"http://service.example\" \"\" \n" +
                ")";

            MaxscriptSDK.ExecuteMaxscriptCommand(submitMacro);
            MaxscriptSDK.ExecuteMaxscriptCommand(clientMacro);
            return "";
        }

        /// <summary>
        /// Returns a message for a failure before any task is submitted; otherwise it returns the
        /// coded result built at the end.
        /// </summary>
        public String subTask(String maxFile, String maxVersion, String renderCfgTemp)
        {
            CommonUtil.printToMax("_______subTask______");
            CommonUtil.printToMax(renderCfgTemp);

            if (!File.Exists(renderCfgTemp))
            {
                return "提交作业失败，场景配置文件不存在";
            }

            String renderableTaskCamera = Ini.ReadValue("renderSettings", "renderablecamera", renderCfgTemp);
            String oldRenderableCamera = renderableTaskCamera;
            // Cameras are separated by the literal token "[,]", so "Cam01[,]Cam02" yields two
            // cameras and empty pieces are dropped.
            String[] cameraArray = renderableTaskCamera.Split(new String[] { "[,]" }, StringSplitOptions.RemoveEmptyEntries);

            // More than 20 cameras are rejected before the client is asked for any task id.
            if (cameraArray.Length > 20)
            {
                return "提交作业失败，相机个数超过20个";
            }

            List<String> taskIdList = createTask(cameraArray.Length);
            // A single entry is either a real id or a createTask error code. Only an entry that
            // parses to 1 or more continues.
            if (taskIdList.Count == 1)
            {
                CommonUtil.printToMax(taskIdList[0]);
                try
                {
                    int parsedTaskId = Convert.ToInt32(taskIdList[0]);
                    if (parsedTaskId < 1)
                    {
                        return "提交作业失败，获取作业号失败!";
                    }
                }
                catch
                {
                    return "提交作业失败，获取作业号失败.";
                }
            }




            // The first task's folder hosts the one scene archive that all tasks reference.
            String shareTaskId = taskIdList[0];


            String maxZip = packMax(maxFile, shareTaskId);


            if (!File.Exists(maxZip))
            {
                return "提交作业失败，压缩场景失败";
            }

            List<String> taskIdSuc = new List<String>();
            List<String> taskIdNoCamera = new List<String>();
            List<String> taskIdNoShare = new List<String>();
            List<String> taskIdNoClient = new List<String>();

            var pluginSection = Ini.GetSection("picplugin", renderCfgTemp);
            Dictionary<String, String> dictTexture = Ini.GetSection("texture", renderCfgTemp);

            pluginSection["maxVersion"] = maxVersion;


            int index = 0;
            // index walks cameraArray in step with the ids. createTask only succeeds when their
            // counts match, so the i-th task renders the i-th camera.
            foreach (String taskId in taskIdList)
            {

                String camera = cameraArray[index];

                 index++;



                String renderCfg = Constant.PROJECT_DIR + "\\" + taskId + "\\\\" + "render.cfg";
                String uploadListFile = Constant.PROJECT_DIR + "\\" + taskId + "\\" + "upload.list";

        
                CommonUtil.printToMax(renderCfg);
                // File.Copy without overwrite throws if render.cfg already exists for this task.
                File.Copy(renderCfgTemp, renderCfg);

                writeRenderCfg(maxFile, maxZip, renderCfg, taskId, camera, oldRenderableCamera);
                writeUploadCfg(taskId, uploadListFile, maxFile, maxZip, dictTexture);
                writePluginCfg(taskId, pluginSection);


                var utf16 = new UnicodeEncoding(false, true);
                // After the ini writes, render.cfg is read as ANSI (or per its byte order mark)
                // and rewritten as UTF-16 little-endian with a byte order mark.
                File.WriteAllText(renderCfg, File.ReadAllText(renderCfg, Encoding.Default), utf16);

                String userId = Constant.USER_ID;
                String platform = Constant.PLATFORM;

                // Re-reading the env file picks up changes made by the client since the last load.
                // A different user id or platform sends the task to the -444 group without
                // submitting it.
                Constant.init();
                String newUserId = Constant.USER_ID;
                String newPlatform = Constant.PLATFORM;

                if (userId.Equals(newUserId) && platform.Equals(newPlatform))
                {//检查客户端没有切换账号,或是版本有切换

                    // The client answer "0" means success and "-777" goes to the -777 group. Every
                    // other answer is grouped under -555.
                    String subResult = AskClient.subTask(taskId);
                    if ("0".Equals(subResult))
                    {
                        taskIdSuc.Add(taskId);
                    }
                    else if ("-777".Equals(subResult))
                    {
                        taskIdNoShare.Add(taskId);
                    }
                    else
                    {
                        taskIdNoCamera.Add(taskId);
                    }

                }
                else
                {
                    taskIdNoClient.Add(taskId);
                }

            }

            // Groups are joined as code:ids with "|" and separated by commas, e.g.
            // "0:101|102,-777:103". If nothing succeeded the string starts with a comma, as in
            // ",-444:101".
            String resultStr = "";
            if (taskIdSuc.Count > 0)
            {
                resultStr = "0:";
                foreach (String taskId in taskIdSuc)
                {
                    resultStr += taskId + "|";
                }
            }

            resultStr = resultStr.TrimEnd("|".ToCharArray());


            if (taskIdNoShare.Count > 0)
            {
                resultStr += ",-777:";
                foreach (String taskId in taskIdNoShare)
                {
                    resultStr += taskId + "|";
                }

            }
            resultStr = resultStr.TrimEnd("|".ToCharArray());

            if (taskIdNoCamera.Count > 0)
            {
                resultStr += ",-555:";
                foreach (String taskId in taskIdNoCamera)
                {
                    resultStr += taskId + "|";
                }

            }
            resultStr = resultStr.TrimEnd("|".ToCharArray());

            if (taskIdNoClient.Count > 0)
            {
                resultStr += ",-444:";
                foreach (String taskId in taskIdNoClient)
                {
                    resultStr += taskId + "|";
                }

            }
            resultStr = resultStr.TrimEnd("|".ToCharArray());

            return resultStr;
        }

        /// <summary>
        /// Passes the client's status answer through unchanged.
        /// </summary>
        public String isClient()
        {

            return AskClient.isClientOk();

        }

    }
}
