/*
 * Carries one scene's id, name, version, renderer and plugin list as plain get/set properties with
 * no checks or defaults.
 */
namespace Garnonex
{
    using System;

    /// <summary>
    /// Plain holder for the scene description. PluginArray items use the "name|version" form read
    /// by FileUtil.writePluginCfg.
    /// </summary>
    internal class Project
    {
        private String id;

        public String Id
        {
            get { return id; }
            set { id = value; }
        }
        private String name;

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        private String maxVersion;

        public String MaxVersion
        {
            get { return maxVersion; }
            set { maxVersion = value; }
        }
        private String renderer;

        /// <summary>
        /// Compared case-sensitively against the prefix "vray" when plugins.cfg is built.
        /// </summary>
        public String Renderer
        {
            get { return renderer; }
            set { renderer = value; }
        }
        private String[] pluginArray;

        public String[] PluginArray
        {
            get { return pluginArray; }
            set { pluginArray = value; }
        }
    }

}
