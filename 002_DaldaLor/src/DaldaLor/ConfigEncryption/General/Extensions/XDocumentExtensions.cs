/*
 * Serializes an XDocument with indentation, keeping attributes on the element's line, either to a
 * string or to a file, with or without the XML declaration.
 */
namespace DaldaLor.ConfigEncryption.General.Extensions
{
    using System.Text;
    using System.Xml.Linq;
    using System.Xml;
    public static class XDocumentExtensions
    {
        public static string ToStringWithoutHeader(this XDocument xDocument)
        {
            StringBuilder sb = new StringBuilder();
            var settings = new XmlWriterSettings
            {
                Indent = true,
                NewLineOnAttributes = false,
                OmitXmlDeclaration = true,
            };
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                xDocument.Save(writer);
            }
            return sb.ToString();
        }

        public static string ToStringWithHeader(this XDocument xDocument)
        {
            StringBuilder sb = new StringBuilder();
            var settings = new XmlWriterSettings
            {
                Indent = true,
                NewLineOnAttributes = false,
                OmitXmlDeclaration = false,
            };
            // Writing to a StringBuilder makes the declaration name utf-16 as the encoding.
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                xDocument.Save(writer);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The base encryption class uses this to rewrite external section files so they start
        /// directly with their root element.
        /// </summary>
        public static void SaveWithoutHeader(this XDocument xDocument, string filePath)
        {
            var settings = new XmlWriterSettings
            {
                Indent = true,
                NewLineOnAttributes = false,
                OmitXmlDeclaration = true,
            };
            // Disposing the writer before returning flushes and closes the file.
            using (XmlWriter writer = XmlWriter.Create(filePath, settings))
            {
                xDocument.Save(writer);
            }
        }

    }
}
