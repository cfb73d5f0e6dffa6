using System;
using System.IO;
using System.Text;
using Xunit;

namespace Garnonex.Tests
{
    public class UtilTests
    {
        [Fact]
        public void Ini_ReadsAndWritesWithoutRegardToCase()
        {
            string file = Path.Combine(Client.NewFolder(), "a.ini");
            File.WriteAllText(file, "[Common]\nName = a\n\n[Other]\nname=b\n");

            Assert.Equal("a", Ini.ReadValue("common", "NAME", file));
            Assert.Null(Ini.ReadValue("common", "absent", file));
            Assert.Null(Ini.ReadValue("absent", "name", file));
            Assert.Null(Ini.ReadValue("common", "name", file + ".absent"));
            Assert.Empty(Ini.GetSection("absent", file));

            Ini.Write("COMMON", "name", "c", file);
            Ini.Write("common", "added", "d", file);
            Ini.Write("new", "k", "v", file);

            Assert.Equal(new[] { "[Common]", "name=c", "added=d", "", "[Other]", "name=b", "[new]", "k=v" }, File.ReadAllLines(file));
            Assert.Equal("b", Ini.GetSection("other", file)["NAME"]);
        }

        [Fact]
        public void WritePluginCfg_SplitsVrayAndListsPlugins()
        {
            Client.StartedSubmitMax();
            string taskId = "plugins-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(Constant.PROJECT_DIR, taskId));
            Project project = new Project();
            project.MaxVersion = "3ds Max 2020";
            project.Renderer = "vray3.6";
            project.PluginArray = new[] { "forest|6.2", "railclone|3.0" };
            string plugins = Path.Combine(Constant.PROJECT_DIR, taskId, "plugins.cfg");
            File.WriteAllText(plugins, new string('x', 300));

            FileUtil.writePluginCfg(taskId, project);

            Assert.Equal("{u'3rdPartyShaders': {}, u'renderSoftware': u'3ds Max', u'softwareVer' : u'2020',u'plugins': {'vray':'3.6',u'forest' : u'6.2',u'railclone' : u'3.0'}}",
                File.ReadAllText(plugins));

            FileUtil.writePluginCfg(taskId, new System.Collections.Generic.Dictionary<string, string> { { "maxVersion", "3ds Max 2018" } });

            Assert.Equal("{u'3rdPartyShaders': {}, u'renderSoftware': u'3ds Max', u'softwareVer' : u'2018',u'plugins': {'maxVersion':'3ds Max 2018'}}",
                File.ReadAllText(plugins));
        }

        [Fact]
        public void FileCodeConvert_TellsByteOrderMarksAndConverts()
        {
            string folder = Client.NewFolder();
            Func<byte[], Encoding> code = bytes =>
            {
                string file = Path.Combine(folder, "code.txt");
                File.WriteAllBytes(file, bytes);
                return FileCodeConvert.GetFileCode(file);
            };
            Assert.Same(Encoding.UTF8, code(new byte[] { 0xEF, 0xBB, 0xBF, 0x41 }));
            Assert.Same(Encoding.BigEndianUnicode, code(new byte[] { 0xFE, 0xFF, 0, 0x41 }));
            Assert.Same(Encoding.Unicode, code(new byte[] { 0xFF, 0xFE, 0x41, 0 }));
            Assert.Same(Encoding.Default, code(new byte[] { 0x41, 0x42 }));
            Assert.Same(Encoding.Default, code(new byte[0]));
            Assert.Same(Encoding.Default, code(new byte[] { 0xFF }));

            string converted = Path.Combine(folder, "converted.txt");
            File.WriteAllText(converted, "渲染 text", new UTF8Encoding(true));
            FileCodeConvert.changeFileCode(converted, Encoding.UTF8, Encoding.Unicode);
            Assert.Equal(Encoding.Unicode.GetBytes("渲染 text"), File.ReadAllBytes(converted));
            Assert.False(File.Exists(converted + ".temp"));
        }

        [Fact]
        public void CompareVersion_ComparesNumerically()
        {
            CommonUtil util = new CommonUtil();
            Assert.Equal(1, util.compareVersion("1.10", "1.2"));
            Assert.Equal(-1, util.compareVersion("1.2", "1.10"));
            Assert.Equal(0, util.compareVersion("2.0", "2.0"));
        }

        [Fact]
        public void PrintToMax_EscapesForFormatOnlyWithTheMarkerFile()
        {
            Assert.Equal("", Client.Console(() => CommonUtil.printToMax("quiet")));
            Directory.CreateDirectory("c:");
            File.WriteAllText("c:/briroro.txt", "");
            try
            {
                Assert.Equal("a\"b\\c%d\nformat \"a\\\"b\\\\c\\%d\n\"\n", Client.Console(() => CommonUtil.printToMax("a\"b\\c%d")).Replace("\r", ""));
            }
            finally
            {
                File.Delete("c:/briroro.txt");
            }
        }
    }
}
