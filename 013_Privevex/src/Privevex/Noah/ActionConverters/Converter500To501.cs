/*
 * Upgrades an XML document held as bytes from standard version 500 to 501. The bytes are parsed,
 * elements in the root's default namespace are moved to the 501 namespace, the root's version
 * attributes are rewritten, and a SpeakerType child is appended to each speech-test element. The
 * document is then serialized back to UTF-8 bytes without formatting. All steps work in place on
 * one XDocument, so each step sees the changes made by the one before it.
 */
using System;
using System.Linq;

namespace Privevex.Noah.ActionConverters
{
    internal class Converter500To501
    {
        internal byte[] Convert(byte[] publicData)
        {
            var document = XDocumentUtils.UpdateDefaultNamespace(XDocumentUtils.GetXDocument(publicData), System.Xml.Linq.XNamespace.Get("http://www.privevex.com/standards/13887-2/1/1"));
            UpdateRootElementAttributes(document);
            ExtendSpeechPoints(document);
            return XDocumentUtils.GetByteArray(document, System.Xml.Linq.SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Appends a SpeakerType element with the value "Female1" as the last child of every
        /// element whose local name is one of the four listed names, in any namespace. The new
        /// element takes the root's default namespace, which by this point is the 501 namespace, so
        /// it matches its siblings.
        /// </summary>
        private void ExtendSpeechPoints(System.Xml.Linq.XDocument doc)
        {
            if (doc.Root == null)
            {
                return;
            }
            var defaultNamespace = doc.Root.GetDefaultNamespace();
            var currentParents = new[] { "SpeechIdentification", "SRTSRTPTA", "PatientsOwnSpeech", "LQSpeechRecognition" };
            foreach (var currentParent in currentParents)
            {
                foreach (var element in doc.Descendants().Where(p => p.Name.LocalName == currentParent))
                {
                    element?.Add(new System.Xml.Linq.XElement(defaultNamespace + "SpeakerType", "Female1"));
                }
            }
        }

        /// <summary>
        /// Sets an existing Version attribute to "501" and an existing ConvertedFromDataStandard
        /// attribute to "500". Attributes that are absent are not added. The loop walks a list made
        /// from the attributes rather than the live sequence.
        /// </summary>
        private void UpdateRootElementAttributes(System.Xml.Linq.XDocument doc)
        {
            if (doc.Root == null) return;
            foreach (var rootAttribute in doc.Root.Attributes().ToList())
            {
                if (rootAttribute.Name.LocalName.Equals("Version"))
                {
                    rootAttribute.SetValue("501");
                }
                else if (rootAttribute.Name.LocalName.Equals("ConvertedFromDataStandard"))
                {
                    rootAttribute.SetValue("500");
                }
                else if (rootAttribute.Name.LocalName.Equals("ConvertedFromDataStandard"))
                {
                    rootAttribute.SetValue("500");
                }
            }
        }
    }
}
