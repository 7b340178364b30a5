/*
 * Typed view over the parsed command-line dictionary for the encryption tool. Validate returns
 * help text when the flags are incomplete and null when they suffice.
 */
namespace DaldaLor.ConfigEncryption.BaseDeployer.Encryption
{
    using DaldaLor.ConfigEncryption.General.Helper;
    using System;
    using System.Text;
    public class EncryptionStartParameters : StartParameters
    {
        /// <summary>
        /// Keys keep their leading dash. A flag given without '=' is stored with a null value, so
        /// its presence alone sets it.
        /// </summary>
        public bool IsEncrypt { get { return this.ContainsKey("-e"); } }

        public bool IsDecrypt { get { return this.ContainsKey("-d"); } }

        public bool IsHelp { get { return this.ContainsKey("-?"); } }

        public string ProtectionProvider { get { return this.ContainsKey("-sp") ? this["-sp"] : null; } }

        public string Path { get { return this.ContainsKey("-p") ? this["-p"] : null; } }

        /// <summary>
        /// "-s=connectionStrings,appSettings" gives two names. Empty entries between commas are
        /// dropped, and a missing key yields null.
        /// </summary>
        public string[] Sections { get { return this.ContainsKey("-s") && this["-s"] != null ? this["-s"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : null; } }

        /// <summary>
        /// -? wins, then -e, then -d, so -e together with -d validates and runs as encryption.
        /// Decryption does not require -sp. With no action flag, the result is a prompt followed by
        /// help.
        /// </summary>
        public string Validate()
        {
            StringBuilder sb = new StringBuilder();
            if (IsHelp)
            {
                AppendHelp(sb);
                return sb.ToString();
            }

            if (IsEncrypt)
            {
                if (string.IsNullOrEmpty(Path))
                {
                    sb.AppendLine("Application Path not defined");
                }
                if (string.IsNullOrEmpty(ProtectionProvider))
                {
                    sb.AppendLine("ProtectionProvider not defined");
                }

                if (Sections == null)
                {
                    sb.AppendLine("Sections not defined");
                }
                if (sb.Length > 0)
                {
                    AppendHelp(sb);
                }
                return sb.Length > 0 ? sb.ToString() : null;
            }

            if (IsDecrypt)
            {
                if (string.IsNullOrEmpty(Path))
                {
                    sb.AppendLine("Application Path not defined");
                }
                if (Sections == null)
                {
                    sb.AppendLine("Sections not defined");
                }
                if (sb.Length > 0)
                {
                    AppendHelp(sb);
                }
                return sb.Length > 0 ? sb.ToString() : null;
            }

            sb.AppendLine("Define Encryption or Decryption");
            AppendHelp(sb);
            return sb.ToString();
        }

        private void AppendHelp(StringBuilder sb)
        {
            sb.AppendLine("CommandParameters");
            sb.AppendLine("-----------------");
            sb.AppendLine("-e for Encryption");
            sb.AppendLine("-sp=ProtectionProvider");
            sb.AppendLine("-p=ApplicationPath containing web.config");
            sb.AppendLine("-s=Section1,Section2 sections comma dilimeted");
        }
    }
}
