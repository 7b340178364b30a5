// Stand-in for Windows's DPAPI provider (DataProtectionConfigurationProvider), which .NET does not
// support on Linux: AES with a random 256-bit key kept in the file named by the keyFile attribute.
namespace Stubs
{
    using System;
    using System.Collections.Specialized;
    using System.Configuration;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;

    public class KeyFileProtectedConfigurationProvider : ProtectedConfigurationProvider
    {
        private string keyFile;

        public override void Initialize(string name, NameValueCollection config)
        {
            keyFile = config["keyFile"];
            config.Remove("keyFile");
            base.Initialize(name, config);
        }

        /// <summary>
        /// Creates the key file on first use; every call takes a fresh IV, stored before the cipher text.
        /// </summary>
        public override XmlNode Encrypt(XmlNode node)
        {
            if (!File.Exists(keyFile))
            {
                File.WriteAllBytes(keyFile, RandomNumberGenerator.GetBytes(32));
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = File.ReadAllBytes(keyFile);
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(node.OuterXml), aes.IV);
                XmlDocument document = new XmlDocument();
                document.LoadXml("<EncryptedData><CipherValue>" + Convert.ToBase64String([.. aes.IV, .. cipher]) + "</CipherValue></EncryptedData>");
                return document.DocumentElement;
            }
        }

        public override XmlNode Decrypt(XmlNode encryptedNode)
        {
            byte[] data = Convert.FromBase64String(encryptedNode.SelectSingleNode("CipherValue").InnerText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = File.ReadAllBytes(keyFile);
                byte[] plain = aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
                XmlDocument document = new XmlDocument { PreserveWhitespace = true };
                document.LoadXml(Encoding.UTF8.GetString(plain));
                return document.DocumentElement;
            }
        }
    }
}
