/*
 * Encrypts or decrypts named configuration sections in place, including sections whose content
 * sits in an external file named by configSource. Execute first finds those sections and inlines
 * their external content into the main config file with LINQ to XML. It then reopens the
 * configuration through the subclass's GetConfiguration, protects or unprotects each section and
 * saves. Finally it moves the saved section content back out to each external file and restores
 * configSource. The two fields carry the section list and the file map between these steps, and
 * each Execute resets them.
 */
namespace DaldaLor.ConfigEncryption.BaseDeployer.Encryption
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Xml.Linq;
    using DaldaLor.ConfigEncryption.General.Extensions;
    using System.IO;

    public abstract class BaseConfigEncryption
    {
        /// <summary>
        /// Names of requested sections that had a configSource; filled by Execute and read by both
        /// move steps.
        /// </summary>
        private List<string> sectionsWithExternalFiles;
        /// <summary>
        /// Maps each section name to its configSource path, relative to RootPath. It is recorded
        /// while inlining so the content can be written back to the same file.
        /// </summary>
        private Dictionary<string, string> externalFiles;

        protected abstract Configuration GetConfiguration();
        protected abstract string ConfigFilePath { get; }

        protected BaseConfigEncryption(string rootPath)
        {
            RootPath = rootPath;
            GuardRootPath();
        }

        public string RootPath { get; private set; }

        /// <summary>
        /// Fails at construction when the directory is missing; the message names the path.
        /// </summary>
        private void GuardRootPath()
        {
            if (!Directory.Exists(RootPath))
            {
                throw new DirectoryNotFoundException(string.Format("文件：\"{0}\"不存在！", RootPath));
            }
        }

        /// <summary>
        /// HasFile is false when the mapped config file does not exist on disk.
        /// </summary>
        private void GuardConfiguration(Configuration configuration)
        {
            if (configuration == null)
            {
                throw new NullReferenceException("Configuration Not Loaded");
            }
            if (!configuration.HasFile)
            {
                throw new FileNotFoundException();
            }
        }

        public void Encrypt(string section, string protectionProvider)
        {
            Execute(section, protectionProvider);
        }

        public void Encrypt(string[] sections, string protectionProvider)
        {
            Execute(sections, protectionProvider);
        }

        public void Decrypt(string section)
        {
            Execute(section, null);
        }

        public void Decrypt(string[] sections)
        {
            Execute(sections, null);
        }

        private void Execute(string section, string protectionProvider)
        {
            Execute(new[] { section }, protectionProvider);
        }

        private void Execute(string[] sections, string protectionProvider)
        {
            // A null or empty provider means decrypt; the public Decrypt overloads pass null.
            bool isEncrypt = !string.IsNullOrEmpty(protectionProvider);

            Configuration config = GetConfiguration();
            GuardConfiguration(config);

            sectionsWithExternalFiles = new List<string>();
            externalFiles = new Dictionary<string, string>();
            foreach (string sectionName in sections)
            {
                // External sections are detected from the freshly loaded configuration, before any
                // file is edited.
                ConfigurationSection section = config.GetSection(sectionName);
                // Check if the configuration section references an external file
                if (!string.IsNullOrEmpty(section.SectionInformation.ConfigSource))
                {
                    sectionsWithExternalFiles.Add(sectionName);
                }
            }

            // Move protect external sections to self references
            MoveSectionsFromExternalFile();

            // Reload config section with self references sections
            config = GetConfiguration();
            // The configuration is reopened because the first object was read before the XML edits
            // and does not hold the inlined content.
            foreach (string sectionName in sections)
            {
                ConfigurationSection section = config.GetSection(sectionName);
                if (isEncrypt) // Encrypt section
                {
                    // Already protected sections are skipped, so encrypting twice changes nothing;
                    // decryption likewise touches only protected sections.
                    if (section.SectionInformation.IsProtected)
                    {
                        continue;
                    }
                    section.SectionInformation.ProtectSection(protectionProvider);
                }
                else // Decrypt Section
                {
                    if (section.SectionInformation.IsProtected)
                    {
                        section.SectionInformation.UnprotectSection();
                    }
                }
            }

            // Save web.config
            config.Save();

            // Move protect sections to external files
            MoveSectionsToExternalFile();
        }

        #region Move External Files
        private void MoveSectionsFromExternalFile()
        {
            if (sectionsWithExternalFiles.Count == 0)
            {
                return;
            }

            // Looks up names in the root's default namespace so it matches whether or not the file
            // declares one; only direct children of the root are searched.
            XDocument xDocument = XDocument.Load(this.ConfigFilePath);
            string namespaceName = xDocument.Root.GetDefaultNamespace().NamespaceName;
            foreach (var sectionName in sectionsWithExternalFiles)
            {
                this.MoveSectionFromExternalFile(xDocument.Root.Element(XName.Get(sectionName, namespaceName)), sectionName);
            }

            xDocument.Save(this.ConfigFilePath);
            // The document is saved first, because ClearXmlNS then reopens the file as text.
            this.ClearXmlNS(this.ConfigFilePath);
        }

        private void MoveSectionFromExternalFile(XElement xSection, string sectionName)
        {
            XAttribute xAttribute = xSection.Attribute("configSource");
            // A section name listed twice makes externalFiles.Add throw.
            string externalFilePath = xAttribute.Value;
            // Remember the external file path
            this.externalFiles.Add(sectionName, externalFilePath);

            // Move section from external file to self references
            XDocument xDocument = XDocument.Load(Path.Combine(RootPath, externalFilePath));
            // Removing configSource before copying the content in makes the section self-contained
            // in the main file.
            xAttribute.Remove();
            xSection.Add(xDocument.Root.Attributes());
            xSection.Add(xDocument.Root.Elements());
            // Copied elements keep the external file's namespace until this strips it.
            this.ClearXmlNS(xSection);
        }

        /// <summary>
        /// Runs after config.Save, so each section is read in its saved form: encrypted after
        /// Encrypt, plain after Decrypt. That form is what ends up in the external file.
        /// </summary>
        private void MoveSectionsToExternalFile()
        {
            if (sectionsWithExternalFiles.Count == 0)
            {
                return;
            }

            XDocument xDocument = XDocument.Load(this.ConfigFilePath);
            string namespaceName = xDocument.Root.GetDefaultNamespace().NamespaceName;
            foreach (var sectionName in sectionsWithExternalFiles)
            {
                this.MoveSectionToExternalFile(xDocument.Root.Element(XName.Get(sectionName, namespaceName)), sectionName);
            }

            xDocument.Save(this.ConfigFilePath);
            this.ClearXmlNS(this.ConfigFilePath);
        }

        private void MoveSectionToExternalFile(XElement xSection, string sectionName)
        {
            // The external file is loaded again and reused as the container, so it must still
            // exist. RemoveAll drops its root's attributes and children before the section's own
            // are copied in.
            string externalFilePath = this.externalFiles[sectionName];
            XDocument xDocument = XDocument.Load(Path.Combine(RootPath, externalFilePath));
            xDocument.Root.RemoveAll();
            xDocument.Root.Add(xSection.Attributes());
            xDocument.Root.Add(xSection.Elements());
            this.ClearXmlNS(xDocument.Root);
            // Written without an XML declaration.
            xDocument.SaveWithoutHeader(Path.Combine(RootPath, externalFilePath));
            this.ClearXmlNS(Path.Combine(RootPath, externalFilePath));

            // Emptying the section and restoring configSource returns the main file to an external
            // reference.
            xSection.RemoveAll();
            xSection.Add(new XAttribute("configSource", externalFilePath));
        }

        private void ClearXmlNS(XElement xElement)
        {
            // Renames every element in the subtree, the element itself included, to the empty
            // namespace; attributes are not touched.
            foreach (var element in xElement.DescendantsAndSelf())
            {
                if (element.Name.Namespace != XNamespace.None)
                {
                    element.Name = XNamespace.None.GetName(element.Name.LocalName);
                }
            }
        }

        private void ClearXmlNS(string filePath)
        {
            string data = File.ReadAllText(filePath);
            // An element in no namespace under a parent with a default namespace is serialized
            // with xmlns="". Removing that text makes such elements belong to the surrounding
            // default namespace again.
            data = data.Replace("xmlns=\"\"", "");
            File.WriteAllText(filePath, data);
        }
        #endregion
    }
}
