// Stand-in for System.Web.Configuration (WebConfigurationFileMap, VirtualDirectoryMapping,
// WebConfigurationManager), which .NET lacks: opens the mapped config file through the real
// System.Configuration.ConfigurationManager package.
namespace System.Web.Configuration
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;

    /// <summary>
    /// Maps a virtual path to a folder and its config file name; isAppRoot is taken and not needed here.
    /// </summary>
    public class VirtualDirectoryMapping
    {
        public VirtualDirectoryMapping(string physicalDirectory, bool isAppRoot, string configFileBaseName)
        {
            PhysicalDirectory = physicalDirectory;
            ConfigFileBaseName = configFileBaseName;
        }

        public string PhysicalDirectory { get; private set; }
        public string ConfigFileBaseName { get; private set; }
    }

    public class WebConfigurationFileMap
    {
        public Dictionary<string, VirtualDirectoryMapping> VirtualDirectories { get; } = new Dictionary<string, VirtualDirectoryMapping>();
    }

    public static class WebConfigurationManager
    {
        public static Configuration OpenMappedWebConfiguration(WebConfigurationFileMap fileMap, string path)
        {
            VirtualDirectoryMapping mapping = fileMap.VirtualDirectories[path];
            ExeConfigurationFileMap exeMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = Path.Combine(mapping.PhysicalDirectory, mapping.ConfigFileBaseName)
            };
            return ConfigurationManager.OpenMappedExeConfiguration(exeMap, ConfigurationUserLevel.None);
        }
    }
}
