/*
 * Helpers shared by the converters. They parse bytes into an XDocument, move elements from the
 * root's default namespace into another, and tidy empty elements and unqualified names. They also
 * serialize back to UTF-8 bytes, build empty impedance documents for a version, and read or set
 * root attributes. Every helper except the document builder edits the document passed in, in
 * place.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Privevex.Noah.ActionConverters
{
    internal class XDocumentUtils
    {
        /// <summary>
        /// A StringWriter normally reports UTF-16 as its Encoding, and XDocument.Save writes that
        /// encoding into the XML declaration. Overriding Encoding makes the declaration say utf-8,
        /// which matches the bytes GetByteArray finally produces.
        /// </summary>
        private class StringWriterUtf8 : StringWriter
        {
            public StringWriterUtf8(StringBuilder sb)
                : base(sb)
            {
            }

            public override Encoding Encoding => Encoding.UTF8;
        }

        /// <summary>
        /// Returns the same instance after renaming its elements in place, or null when the
        /// document has no root.
        /// </summary>
        internal static XDocument UpdateDefaultNamespace(XDocument xmlDocument, XNamespace newNamespace)
        {
            if (xmlDocument.Root != null)
            {
                return GetUpdatedXDocument(xmlDocument, xmlDocument.Root.GetDefaultNamespace(), newNamespace);
            }

                return null;
        }

        private static XDocument GetUpdatedXDocument(
           XDocument source,
           XNamespace originalNamespace, XNamespace newNamespace)
        {
            // Each element in the old namespace keeps its local name but moves to the new one. If
            // the root has no default namespace, originalNamespace is the empty namespace, so
            // every unqualified element is moved. Attribute names are left unchanged.
            foreach (var e in source.Descendants().Where(x => x.Name.Namespace == originalNamespace))
            {
                if (e.Name != null) e.Name = newNamespace + e.Name.LocalName;
            }

            // An explicit xmlns attribute that still declares the old namespace is updated to the
            // new one, so the declaration agrees with the renamed elements when the document is
            // saved.
            foreach (var e in source.Descendants().Where(x => x.Attributes().Any(y => y.Name == "xmlns" && y.Value == originalNamespace.NamespaceName)))
            {
                e.Attribute("xmlns").SetValue(newNamespace);
            }

            return source;
        }

        /// <summary>
        /// Value joins all descendant text, so an element with attributes but only whitespace text
        /// is also removed, together with its children. The root itself is never removed.
        /// </summary>
        public static void RemoveEmptyElements(XDocument doc)
        {
            if (doc.Root != null)
            {
                doc.Root.Descendants()
                   .Where(e => e.IsEmpty || String.IsNullOrWhiteSpace(e.Value))
                   .Remove();
            }
        }

        /// <summary>
        /// Each unqualified descendant loses its xmlns attribute and takes its parent's namespace.
        /// Descendants are visited in document order, so a parent is renamed before its children.
        /// Example: under a root in namespace N, an unqualified child and grandchild both end up in
        /// N.
        /// </summary>
        public static void RemoveEmptyNamespaces(XDocument doc)
        {
            if (doc.Root == null) return;

            foreach (var element in doc.Root.Descendants().Where(n => n.Name.NamespaceName == ""))
            {
                element.Attributes("xmlns").Remove();

                if (element.Parent != null) element.Name = element.Parent.Name.Namespace + element.Name.LocalName;
            }
        }

        /// <summary>
        /// The stream is disposed only after Load has built the whole tree. Malformed input makes
        /// Load throw.
        /// </summary>
        public static XDocument GetXDocument(byte[] publicData)
        {
            using (var stream = new MemoryStream(publicData))
            {
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// Saves straight to a stream, and, unlike GetByteArray, throws when the document has no
        /// root.
        /// </summary>
        public static byte[] GetByteArray2(XDocument doc, SaveOptions options = SaveOptions.DisableFormatting)
        {
            if (doc == null || doc.Root == null) throw new ArgumentNullException("doc");

            using (var memoryStream = new MemoryStream())
            {
                doc.Save(memoryStream, options);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// The text goes through a string and is then encoded with Encoding.UTF8.GetBytes, which
        /// adds no byte-order mark.
        /// </summary>
        public static byte[] GetByteArray(XDocument doc, SaveOptions saveOptions)
        {
            if (doc == null) throw new ArgumentNullException("doc");

            var stringBuilder = new StringBuilder();
            using (var writer = (TextWriter)new StringWriterUtf8(stringBuilder))
            {
                doc.Save(writer, saveOptions);
            }

            return Encoding.UTF8.GetBytes(stringBuilder.ToString());
        }

        /// <summary>
        /// Builds a new root-only document that declares the xsi and xsd prefixes and a Version
        /// attribute. Versions up to 500 use root ImpedanceRoot in the base namespace. Above 500,
        /// the version digits are appended to the base namespace and the root becomes
        /// PRIVEVEX_DataStandardVersion. Example: 501 gives the base namespace followed by "501".
        /// </summary>
        internal static XDocument GetNewImpedanceDocument(int version)
        {
            var xmlRootNameSpace = XNamespace.Get("http://www.privevex.com/standards/13887-2/");
            var xsiNameSpace = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
            var xsdNameSpace = XNamespace.Get("http://www.w3.org/2001/XMLSchema");
            string impedanceRoot = "ImpedanceRoot";

            if (version > 500)
            {
                xmlRootNameSpace = XNamespace.Get("http://www.privevex.com/standards/13887-2/" + version.ToString());
            }

            if (version > 500)
            {
                impedanceRoot = "PRIVEVEX_DataStandardVersion";
            }

            return new XDocument(
                    new XElement(xmlRootNameSpace + impedanceRoot,
                        new XAttribute(XNamespace.Xmlns + "xsi", xsiNameSpace),
                        new XAttribute(XNamespace.Xmlns + "xsd", xsdNameSpace),
                        new XAttribute("Version", version.ToString()))
                        );
        }

        /// <summary>
        /// The name is unqualified, so only an attribute without a namespace matches. Returns null
        /// when there is no root or no such attribute.
        /// </summary>
        internal static string GetRootAttribute(XDocument doc, string attributeName)
        {
            if (doc.Root == null) return null;
            var attribute = doc.Root.Attribute(attributeName);
            return attribute == null ? null : attribute.Value;
        }

        internal static void UpdateConvertedFromDataStandardAttribute(XDocument doc, string attributeValue)
        {
            if (doc.Root == null) return;
            var convertedFrom = doc.Root.Attribute("ConvertedFromDataStandard");
            // An existing non-empty value is kept, so after several conversions the attribute
            // still holds the first value written.
            if (!string.IsNullOrEmpty(convertedFrom?.Value)) return;
            doc.Root.SetAttributeValue("ConvertedFromDataStandard", attributeValue);
        }
    }
}
