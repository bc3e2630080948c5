/*
 * Upgrades a format-500 audiogram XML payload to format 502. Convert parses the bytes, moves the
 * elements into the newer default namespace, rewrites three identifying attributes on the root,
 * appends an empty UserComment to each speech interval element, and serializes the result without
 * indentation.
 */
namespace Privevex.Noah.ActionConverters
{
    using System;
    using System.Linq;
    using System.Xml.Linq;

    using Utility;

    internal class Converter500To502
    {
        internal byte[] Convert(byte[] publicData)
        {
            // The namespace is swapped first so that the UserComment elements added later, which
            // take the root's new default namespace, match their parents.
            var doc = XDocumentUtils.UpdateDefaultNamespace(XDocumentUtils.GetXDocument(publicData), "http://www.rkb.com/API/Fitting/Noah/Data/1.1.0");
            UpdateRootElementAttributes(doc);
            ExtendSpeechPoints(doc);
            return XDocumentUtils.GetByteArray(doc, SaveOptions.DisableFormatting);
        }

        private void ExtendSpeechPoints(XDocument doc)
        {
            if (doc.Root == null)
            {
                return;
            }
            var ns = doc.Root.GetDefaultNamespace();
            // Only these four names get a UserComment. Each match gets one appended as its last
            // child, even if it already has one.
            var parentElementNames = new[] { "SpeechLeftMaskingIntervals", "SpeechRightMaskingIntervals", "SpeechLeftUncomfortableIntervals", "SpeechRightUncomfortableIntervals" };
            foreach (var currentParentElement in parentElementNames)
            {
                var descendants = doc.Descendants().Where(p => p.Name.LocalName == currentParentElement);
                foreach (var descendant in descendants)
                {
                    descendant?.Add(new XElement(ns + "UserComment", ""));
                }
            }
        }

        private void UpdateRootElementAttributes(XDocument doc)
        {
            if (doc.Root == null)
            {
                return;
            }
            // Root attributes that are absent are not added; only existing ones are rewritten.
            foreach (var attribute in doc.Root.Attributes().ToList())
            {
                if (attribute.Name.LocalName.Equals("InternalName"))
                {
                    attribute.SetValue(@"Audiogram");
                }
                else if (attribute.Name.LocalName.Equals("PublicSchemaVersion"))
                {
                    attribute.SetValue("2.0.1");
                }
                else if (attribute.Name.LocalName.Equals("InternalFormatVersion"))
                {
                    attribute.SetValue(@"1571087515");
                }
            }
        }
    }
}
