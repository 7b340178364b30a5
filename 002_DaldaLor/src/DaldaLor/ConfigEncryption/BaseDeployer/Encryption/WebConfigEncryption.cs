/*
 * Binds the base encryption logic to the web.config in the given directory. The static Execute
 * picks encryption or decryption from the parsed parameters.
 */
namespace DaldaLor.ConfigEncryption.BaseDeployer.Encryption
{
    using System.Configuration;
    using System.Web.Configuration;
    using System.IO;

    public class WebConfigEncryption : BaseConfigEncryption
    {
        public WebConfigEncryption(string rootPath)
            : base(rootPath)
        {
        }

        public static void Execute(EncryptionStartParameters esp)
        {
            WebConfigEncryption webConfigEncryption = new WebConfigEncryption(esp.Path);
            // Anything without -e goes to decryption, so Validate must have run first.
            if (esp.IsEncrypt)
            {
                webConfigEncryption.Encrypt(esp.Sections, esp.ProtectionProvider);
            }
            else
            {
                webConfigEncryption.Decrypt(esp.Sections);
            }
        }

        protected override Configuration GetConfiguration()
        {
            // Maps the virtual root to RootPath as the application root. Each call reads the file
            // from disk anew, which the base relies on when it reopens after inlining.
            WebConfigurationFileMap fileMap = new WebConfigurationFileMap();
            fileMap.VirtualDirectories.Add("/", new VirtualDirectoryMapping(RootPath, true, "web.config"));
            return WebConfigurationManager.OpenMappedWebConfiguration(fileMap, "/");
        }

        protected override string ConfigFilePath { get { return Path.Combine(RootPath, "web.config"); } }
    }
}
