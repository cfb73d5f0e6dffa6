using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Garnonex.Tests
{
    public class SubmitMaxTests
    {
        private static string Template(string folder, string cameras)
        {
            string template = Path.Combine(folder, "render.cfg");
            File.WriteAllText(template, "[common]\nlocationoutput=D:\\out\\\n[renderSettings]\nrenderablecamera=" + cameras
                + "\n[picplugin]\nvray=3.60\n[texture]\npath1=D:\\maps\\wood.jpg>>/1000/1234/D/maps/wood.jpg\n");
            return template;
        }

        private static string Scene(string folder)
        {
            string scene = Path.Combine(folder, "scene.max");
            File.WriteAllText(scene, "scene");
            return scene;
        }

        [Fact]
        public void SubTask_SubmitsOneTaskPerCameraThroughTheClient()
        {
            string folder = Client.NewFolder();
            string scene = Scene(folder);
            SubmitMax submitMax = Client.StartedSubmitMax();
            Assert.Equal("0", submitMax.isClient().Trim());
            submitMax.MaxFile = scene;

            string result = submitMax.subTask(scene, "3ds Max 2018", Template(folder, "CamA[,]CamB"));

            Match ids = Regex.Match(result, @"^0:(\d+)\|(\d+)$");
            Assert.True(ids.Success, result);
            string first = Path.Combine(Constant.PROJECT_DIR, ids.Groups[1].Value);
            string second = Path.Combine(Constant.PROJECT_DIR, ids.Groups[2].Value);
            Assert.True(File.Exists(Path.Combine(first, "scene.max.7z")));
            Assert.False(File.Exists(Path.Combine(second, "scene.max.7z")));
            foreach (var task in new[] { Tuple.Create(first, ids.Groups[1].Value, "CamA"), Tuple.Create(second, ids.Groups[2].Value, "CamB") })
            {
                byte[] renderCfg = File.ReadAllBytes(Path.Combine(task.Item1, "render.cfg"));
                Assert.Equal(new byte[] { 0xFF, 0xFE }, new[] { renderCfg[0], renderCfg[1] });
                string text = Encoding.Unicode.GetString(renderCfg);
                Assert.Contains("renderablecamera=" + task.Item3 + "\n", text);
                Assert.Contains("oldRenderableCamera=CamA[,]CamB\n", text);
                Assert.Contains("taskid=" + task.Item2 + "\n", text);
                Assert.Contains("locationoutput=D:\\out\\" + task.Item2 + "_scene\\\n", text);

                string[] upload = File.ReadAllLines(Path.Combine(task.Item1, "upload.list"));
                Assert.Equal("[texture]", upload[0]);
                Assert.Equal("path0=" + Path.Combine(first, "scene.max.7z").Replace("/", "\\") + ">>/1000/1234/net" + scene + ".7z", upload[1]);
                Assert.Equal("path1=D:\\maps\\wood.jpg>>/1000/1234/D/maps/wood.jpg", upload[2]);

                Assert.Equal("{u'3rdPartyShaders': {}, u'renderSoftware': u'3ds Max', u'softwareVer' : u'2018',u'plugins': {'vray':'3.60','maxVersion':'3ds Max 2018'}}",
                    File.ReadAllText(Path.Combine(task.Item1, "plugins.cfg")));
            }
        }

        [Fact]
        public void SubTask_ReturnsItsErrors()
        {
            string folder = Client.NewFolder();
            string scene = Scene(folder);
            SubmitMax submitMax = Client.StartedSubmitMax();

            Assert.Equal("提交作业失败，场景配置文件不存在", submitMax.subTask(scene, "3ds Max 2018", Path.Combine(folder, "absent.cfg")));
            string tooMany = string.Join("[,]", Enumerable.Repeat("Cam", 21));
            Assert.Equal("提交作业失败，相机个数超过20个", submitMax.subTask(scene, "3ds Max 2018", Template(folder, tooMany)));

            Constant.RENDER_CMD = Path.Combine(folder, "rendercmd.exe");
            Assert.Equal("提交作业失败，获取作业号失败!", submitMax.subTask(scene, "3ds Max 2018", Template(folder, "CamA")));
            Assert.Empty(Directory.GetFiles(folder, "*.7z", SearchOption.AllDirectories));
        }

        [Fact]
        public void Init_ReadsTheClientSettings()
        {
            Client.StartedSubmitMax();
            string saved = File.ReadAllText(Client.SettingsFile);
            try
            {
                Ini.Write("UserEnv", "userid", "1999", Client.SettingsFile);
                Ini.Write("UserEnv", "agent", "partner-oumo", Client.SettingsFile);
                Assert.True(Constant.init());
                Assert.Equal("1500", Constant.PRE_USER_ID);
                Assert.Equal("partner-oumo", Constant.AGENT);
                Assert.Equal("合作方乙", Constant.AGENT_OUTPUT);

                Ini.Write("UserEnv", "agent", "someone", Client.SettingsFile);
                Assert.True(Constant.init());
                Assert.Equal("示例平台", Constant.AGENT);
                Assert.Equal("Briroro", Constant.AGENT_OUTPUT);

                File.Delete(Client.SettingsFile);
                Assert.False(Constant.init());
                Assert.Equal("1999", Constant.USER_ID);
            }
            finally
            {
                File.WriteAllText(Client.SettingsFile, saved);
                Constant.init();
            }
        }

        [Fact]
        public void AnalysePath_MapsLocalFilesToTheUsersRemoteFolder()
        {
            SubmitMax submitMax = Client.StartedSubmitMax();
            submitMax.MaxFile = "D:/proj/a.max";

            Assert.Equal("/1000/1234/D/maps/t.jpg", submitMax.analysePath("D:\\maps\\t.jpg"));
            Assert.Equal("/1000/1234/net/srv/share/t.jpg", submitMax.analysePath("\\\\srv\\share\\t.jpg"));
            Assert.Equal("/1000/1234/D/proj/t.jpg", submitMax.analysePath("t.jpg"));
            Assert.Equal("", submitMax.analysePath(""));
            Assert.Equal("", submitMax.analysePath(null));
        }

        [Fact]
        public void Macro_RegistersTheSubmitAndClientMacroScripts()
        {
            string maxscript = Client.Console(() => new SubmitMax().macro());

            Assert.Contains("macroScript 发布任务 category:AgentName (\n try filein (getDir #scripts + \"\\Garnonex\\submit_max.mse\")", maxscript);
            Assert.Contains("macroScript 运行客户端 category:AgentName (\n shellLaunch", maxscript);
        }
    }
}
