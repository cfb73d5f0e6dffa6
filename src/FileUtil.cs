/*
 * Reads text files, writes the per-task upload.list and plugins.cfg, and maps local scene and
 * texture paths onto a per-user remote path. analysePath builds paths of the form
 * /bucket/userid/... from Constant.PRE_USER_ID and USER_ID, so Constant.init must have run. The
 * writers place their files in PROJECT_DIR\taskId, a folder they expect to exist already;
 * SubmitMax.createTask creates it. Both writePluginCfg overloads emit the same Python-literal-like
 * dictionary and differ only in where the plugin entries come from.
 */
namespace Garnonex
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    internal class FileUtil
    {
        public static List<String> readFile(String filePath)
        {

            // This StreamReader constructor still honours a UTF-8 or UTF-16 byte order mark; only
            // files without one are decoded with the ANSI code page.
            StreamReader sr = new StreamReader(filePath, Encoding.Default);

            String line;

            List<string> list = new List<string>();
            while ((line = sr.ReadLine()) != null)
            {
                list.Add(line);
            }

            sr.Close();

            return list;
        }

        public static String readFileToString(String filePath)
        {

            StreamReader sr = new StreamReader(filePath, Encoding.Default);
            String txt = sr.ReadToEnd();

            sr.Close();

            return txt;
        }



        public static String analysePath(String maxFile, String file)
        {
            // Null or empty input maps to an empty remote path instead of throwing.
            if (file == null || file.Equals(""))
            {
                return "";
            }

            String name = Path.GetFileNameWithoutExtension(file);
            String extension = Path.GetExtension(file);

            String analyseDir = "/" + Constant.PRE_USER_ID + "/" + Constant.USER_ID + "/";


            String path = null;
            file = file.Replace("\\", "/");

            String compareFile = file.ToLower();
            // Paths rooted with "/" go under "net/". With bucket 1000 and user 1234,
            // "/users/desktop/test.jpg" becomes "/1000/1234/net/users/desktop/test.jpg". TrimStart
            // removes every leading slash, so "//server/share/a.jpg" becomes
            // "net/server/share/a.jpg".
            if (file.StartsWith("/"))//即 路劲 如/users/destop/test.jpg
            {
                path = "";
                foreach (String dir in file.Split('/'))
                {

                    path += dir + "/";

                }
                path = path.TrimStart("/".ToCharArray());
                path = path.TrimEnd("/".ToCharArray());

                return analyseDir + "net/" + path;
            }else{
                // Matches a drive-letter path once slashes are normalised. "D:/tex/a.jpg" splits
                // on ':' into "D" and "/tex/a.jpg" and becomes "/1000/1234/D/tex/a.jpg".
                if (compareFile.IndexOf(":/") == 1)
                {
                    var arr = file.Split(':');
                    return analyseDir + arr[0].Replace(":", "") +arr[1];
                }
                else
                {
                    //即 相对路劲 如 rwarong.jpg
                    String dir = Path.GetDirectoryName(maxFile);

                    // A relative texture is resolved against the scene's folder with the colon
                    // dropped. "a.jpg" next to "D:\scenes\x.max" becomes
                    // "/1000/1234/D/scenes/a.jpg".
                    dir = dir.Replace("\\", "/").Replace(":", "");

                    return analyseDir + dir + "/" + file;
                }
            }
  
        }

        


        public static void writePluginCfg(String taskId, Dictionary<String, String> picPluginDict)
        {
            // Throws KeyNotFoundException if the caller did not put "maxVersion" into the
            // dictionary.
            String maxVersion = picPluginDict["maxVersion"];
            CommonUtil.printToMax("_______writePluginCfg______");
            String plugCfg = Constant.PROJECT_DIR + "\\" + taskId + "\\" + "plugins.cfg";


            CommonUtil.printToMax(plugCfg);

            String content = "{u'3rdPartyShaders': {}, u'renderSoftware': u'3ds Max',";
            // "3ds Max 2018" becomes "2018". A version string without that prefix is written
            // unchanged.
            content = content + " u'softwareVer' : u'" + maxVersion.Replace("3ds Max ", "") + "',";
               
            content = content + "u'plugins': {";
            CommonUtil.printToMax(content);
               

          

            // Every pair is written, including the maxVersion entry read above.
            foreach (var keyValue in picPluginDict)
            {
                content += "'" + keyValue.Key + "':'" + keyValue.Value + "',";
            }

            content += "}}";
            // The loop leaves a comma before the closing braces; this replace removes it.
            content = content.Replace(",}}", "}}");


            CommonUtil.printToMax(content);

            // FileMode.Create truncates an existing plugins.cfg for the task.
            FileStream fs = new FileStream(plugCfg, FileMode.Create, FileAccess.Write, FileShare.None);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(content);
            sw.Flush();
            sw.Close();
            fs.Close();






        }

        public static void writeUploadCfg(String taskId, String uploadListFile, String maxFile, String maxZip, Dictionary<String, String> textureDict)
        {

            String uploadCfg = Constant.PROJECT_DIR + "\\" + taskId + "\\" + "upload.list";

            try
            {
                CommonUtil.printToMax("writeUploadCfg");
                CommonUtil.printToMax(uploadCfg);

                StringBuilder sb = new StringBuilder();
                sb.Append("[texture]\r\n");
                // The scene's own remote path is the archive target, e.g. "D:/scenes/a.max" gives
                // "/1000/1234/D/scenes/a.max", then ".7z" is appended.
                var writePath = analysePath(maxFile, maxFile);

	            // Each entry has the form local>>remote. The local zip path uses backslashes, for
	            // example "D:\proj\101\a.max.7z>>/1000/1234/D/scenes/a.max.7z".
	            sb.Append("path0="+maxZip.Replace("/", "\\") + ">>" + writePath + ".7z\r\n");
                 
     
                foreach (var keyValue in textureDict)
                {
                    Console.WriteLine(keyValue.Key);
                    Console.WriteLine(keyValue.Value);

                    sb.Append(keyValue.Key);
                    sb.Append("=");
                    sb.Append(keyValue.Value);
                    sb.Append("\r\n");
                }
    
     
                 // Written as UTF-8 without a byte order mark. File.WriteAllText replaces any
                 // previous upload.list.
                 Encoding noBom = new UTF8Encoding(false);
                 File.WriteAllText(uploadCfg, sb.ToString(), noBom);


            }
            catch (Exception e)
            {
                // A failure deletes any partly written upload.list. The inner catch keeps a
                // failure while logging or deleting from escaping, so the method never throws to
                // its caller.
                try
                {
                    CommonUtil.printToMax(e.Message);
                    if (File.Exists(uploadCfg))
                    {
                        CommonUtil.printToMax("del upload.list");
                        File.Delete(uploadCfg);
                    }
                }
                catch (Exception)
                {
                    CommonUtil.printToMax("print exception");
                }

            }





        }

        /// <summary>
        /// Writes the same [texture] layout as writeUploadCfg, but line by line through a
        /// StreamWriter and with no cleanup when an exception occurs.
        /// </summary>
        public static void writeUploadCf_abort(String taskId, String uploadListFile, String maxFile, String maxZip, Dictionary<String, String> textureDict)
        {
            CommonUtil.printToMax("writeUploadCfg");

            String uploadCfg = Constant.PROJECT_DIR + "\\" + taskId + "\\" + "upload.list";

            CommonUtil.printToMax(uploadCfg);
            FileStream fs = new FileStream(uploadCfg, FileMode.Create, FileAccess.Write, FileShare.None);
            StreamWriter sw = new StreamWriter(fs);

            sw.WriteLine("[texture]");


            Encoding noBom = new UTF8Encoding(false);
            var writePath = analysePath(maxFile, maxFile);

            sw.WriteLine("path0=" + maxZip.Replace("/", "\\") + ">>" + writePath + ".7z");

            foreach (var keyValue in textureDict)
            {
                sw.WriteLine(keyValue.Key + "=" + keyValue.Value, noBom);
            }

            sw.Flush();
            sw.Close();
            fs.Close();

        }

        public static void writePluginCfg(String taskId, Project CurrentProject)
        {


            CommonUtil.printToMax("_______writePluginCfg______");
            String plugCfg = Constant.PROJECT_DIR + "\\" + taskId + "\\" + "plugins.cfg";


            CommonUtil.printToMax(plugCfg);

            String content = "{u'3rdPartyShaders': {}, u'renderSoftware': u'3ds Max',";
            content = content + " u'softwareVer' : u'" + CurrentProject.MaxVersion.Replace("3ds Max ", "") + "',";
               
            content = content + "u'plugins': {";
            CommonUtil.printToMax(content);
               

            // A renderer such as "vray3.60" becomes the entry 'vray':'3.60'. Any other renderer
            // name is used as both key and value.
            if (CurrentProject.Renderer.StartsWith("vray"))
            {
                content = content + "'vray':'" + CurrentProject.Renderer.Replace("vray", "") + "',";
            }
            else
            {
                content += "'" + CurrentProject.Renderer + "':'" + CurrentProject.Renderer + "',";
            }

            if (CurrentProject.PluginArray != null && CurrentProject.PluginArray.Length > 0)
            {
                foreach (String item in CurrentProject.PluginArray)
                {

                    // An item without "|" makes arr[1] throw IndexOutOfRangeException before
                    // plugins.cfg is written.
                    String[] arr = item.Split('|');
                    content += "u'" + arr[0] + "' : u'" + arr[1] + "',";


                }
            }

            content += "}}";
            content = content.Replace(",}}", "}}");


            CommonUtil.printToMax(content);

            FileStream fs = new FileStream(plugCfg, FileMode.Create, FileAccess.Write, FileShare.None);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(content);
            sw.Flush();
            sw.Close();
            fs.Close();






        }
    }
}
