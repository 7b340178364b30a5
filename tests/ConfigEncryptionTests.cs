/*
 * Tests the config encryption tool end to end on a throwaway site folder. Its web.config registers
 * the key-file provider and has an inline appSettings section plus a connectionStrings section
 * moved to connections.config through configSource. Run parses command-line style arguments into
 * EncryptionStartParameters, requires Validate to pass, then calls WebConfigEncryption.Execute.
 * The tests cover encrypting and decrypting both kinds of section, repeat runs, validation
 * messages and missing-path errors. They also cover argument and query parsing and the XDocument
 * header helpers.
 */
using System;
using System.Configuration;
using System.IO;
using System.Xml.Linq;
using DaldaLor.ConfigEncryption.BaseDeployer.Encryption;
using DaldaLor.ConfigEncryption.General.Extensions;
using DaldaLor.ConfigEncryption.General.Helper;
using Xunit;

// StartParameters.Instance and SystemTime.Now are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConfigEncryptionTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test works in its own fresh temp
    /// folder, which Dispose removes.
    /// </summary>
    private readonly string site = Directory.CreateTempSubdirectory().FullName;

    private string WebConfig { get { return Path.Combine(site, "web.config"); } }
    private string Connections { get { return Path.Combine(site, "connections.config"); } }

    public ConfigEncryptionTests()
    {
        // keyFile points into the site folder, so the AES key the provider creates on first
        // encryption lives and dies with the folder; both values contain "secret" so a leak of
        // plain text can be searched for.
        File.WriteAllText(WebConfig, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configProtectedData>
    <providers>
      <add name=""KeyFileProvider"" type=""Stubs.KeyFileProtectedConfigurationProvider, Stubs"" keyFile=""{Path.Combine(site, "site.key")}"" />
    </providers>
  </configProtectedData>
  <appSettings>
    <add key=""ApiKey"" value=""secret-api-key"" />
  </appSettings>
  <connectionStrings configSource=""connections.config"" />
</configuration>");
        // The referenced file holds only the section element, which is what a configSource file
        // must contain.
        File.WriteAllText(Connections, @"<connectionStrings>
  <add name=""Main"" connectionString=""Server=db;Password=secret-password"" />
</connectionStrings>");
    }

    /// <summary>
    /// Deleting recursively also removes the key file and anything the tool wrote.
    /// </summary>
    public void Dispose() { Directory.Delete(site, true); }

    private static void Run(params string[] args)
    {
        // Validate returns null for a complete argument set and a message otherwise, so a
        // malformed set fails here before any file is touched.
        EncryptionStartParameters esp = StartParameters.CreateFromArgs<EncryptionStartParameters>(args);
        Assert.Null(esp.Validate());
        WebConfigEncryption.Execute(esp);
    }

    /// <summary>
    /// -sp names the provider as registered in web.config, and -s takes a comma-separated list of
    /// section names.
    /// </summary>
    private void Encrypt() { Run("-e", "-sp=KeyFileProvider", "-p=" + site, "-s=appSettings,connectionStrings"); }

    /// <summary>
    /// Decryption passes no -sp, which Validate accepts for -d.
    /// </summary>
    private void Decrypt() { Run("-d", "-p=" + site, "-s=appSettings,connectionStrings"); }

    [Fact]
    public void EncryptProtectsInlineAndConfigSourceSectionsOnce()
    {
        Encrypt();
        string web = File.ReadAllText(WebConfig), connections = File.ReadAllText(Connections);
        // No "secret" left in either file means both the inline section and the configSource
        // section were encrypted.
        Assert.DoesNotContain("secret", web + connections);
        Assert.Contains("<appSettings configProtectionProvider=\"KeyFileProvider\">", web);
        // The configSource reference stays in web.config while the protected section is written
        // into connections.config.
        Assert.Contains("<connectionStrings configSource=\"connections.config\" />", web);
        Assert.Contains("<connectionStrings configProtectionProvider=\"KeyFileProvider\">", connections);
        Assert.Contains("<EncryptedData>", web);
        Assert.Contains("<EncryptedData>", connections);

        // Already protected sections are left as they are.
        Encrypt();
        // A second pass must leave both files byte-for-byte unchanged.
        Assert.Equal(web, File.ReadAllText(WebConfig));
        Assert.Equal(connections, File.ReadAllText(Connections));
    }

    [Fact]
    public void DecryptRestoresOriginalValues()
    {
        Encrypt();
        Decrypt();
        // Reopening through System.Configuration reads the sections as a consumer would, following
        // configSource into connections.config.
        Configuration config = ConfigurationManager.OpenMappedExeConfiguration(
            new ExeConfigurationFileMap { ExeConfigFilename = WebConfig }, ConfigurationUserLevel.None);
        Assert.False(config.AppSettings.SectionInformation.IsProtected);
        Assert.False(config.ConnectionStrings.SectionInformation.IsProtected);
        Assert.Equal("secret-api-key", config.AppSettings.Settings["ApiKey"].Value);
        Assert.Equal("Server=db;Password=secret-password", config.ConnectionStrings.ConnectionStrings["Main"].ConnectionString);

        // Sections that are not protected are left unchanged.
        string web = File.ReadAllText(WebConfig), connections = File.ReadAllText(Connections);
        // Running decryption again on plain sections must not rewrite either file.
        Decrypt();
        Assert.Equal(web, File.ReadAllText(WebConfig));
        Assert.Equal(connections, File.ReadAllText(Connections));
    }

    [Fact]
    public void ValidateReportsMissingOptionsAndHelp()
    {
        string help = StartParameters.CreateFromArgs<EncryptionStartParameters>(new[] { "-?" }).Validate();
        Assert.StartsWith("CommandParameters", help);
        string missing = StartParameters.CreateFromArgs<EncryptionStartParameters>(new[] { "-e" }).Validate();
        // With -e alone, each missing option adds one line, in the order path, provider, sections,
        // followed by the same help text that -? produces.
        Assert.StartsWith("Application Path not defined" + Environment.NewLine + "ProtectionProvider not defined" + Environment.NewLine + "Sections not defined" + Environment.NewLine + help, missing);
        // With neither -e nor -d, the message opens with the mode error.
        Assert.StartsWith("Define Encryption or Decryption", StartParameters.CreateFromArgs<EncryptionStartParameters>(new string[0]).Validate());
        Assert.Null(StartParameters.CreateFromArgs<EncryptionStartParameters>(new[] { "-d", "-p=site", "-s=appSettings" }).Validate());
    }

    [Fact]
    public void MissingFolderOrWebConfigFails()
    {
        // Validate accepts a folder that does not exist; Execute throws
        // DirectoryNotFoundException, and with the folder present but web.config gone,
        // FileNotFoundException.
        Assert.Throws<DirectoryNotFoundException>(() => Run("-d", "-p=" + Path.Combine(site, "missing"), "-s=appSettings"));
        File.Delete(WebConfig);
        Assert.Throws<FileNotFoundException>(() => Decrypt());
    }

    [Fact]
    public void StartParametersParseArgsAndQuery()
    {
        // "-s=a,,b" shows that empty entries between commas are dropped; a flag with no "=" is
        // present but has a null value.
        EncryptionStartParameters esp = StartParameters.CreateFromArgs<EncryptionStartParameters>(new[] { "-e", "-p=site", "-s=a,,b" });
        Assert.Same(esp, StartParameters.Instance);
        Assert.True(StartParameters.Instance.HasParameter("-e"));
        Assert.Null(StartParameters.Instance.GetParameter("-e"));
        Assert.Equal("site", StartParameters.Instance.GetParameter("-p"));
        Assert.Equal(new[] { "a", "b" }, esp.Sections);

        // The query form reads name=value pairs and bare names after the leading "?", and this
        // later CreateFrom call replaces Instance.
        StartParameters query = StartParameters.CreateFromQuery<StartParameters>("?a=1&e&b=2&d");
        Assert.Same(query, StartParameters.Instance);
        Assert.Equal("1", StartParameters.Instance.GetParameter("a"));
        Assert.Equal("2", StartParameters.Instance.GetParameter("b"));
        // Bare flags are kept with a null value, as in the args form.
        Assert.Null(StartParameters.Instance.GetParameter("e"));
        Assert.Null(StartParameters.Instance.GetParameter("d"));
    }

    [Fact]
    public void XDocumentExtensionsWriteWithOrWithoutHeader()
    {
        XDocument document = new XDocument(new XElement("connectionStrings"));
        Assert.StartsWith("<?xml", document.ToStringWithHeader());
        Assert.DoesNotContain("<?xml", document.ToStringWithoutHeader());
        // The saved file must lack the XML declaration, matching the header-free form of
        // connections.config.
        document.SaveWithoutHeader(Connections);
        Assert.DoesNotContain("<?xml", File.ReadAllText(Connections));
    }
}
