/*
 * Downgrades a version-501 document to version 500. After parsing, elements in the root's default
 * namespace are moved to the 500 namespace. Elements that 500 lacks are deleted, and each
 * WorstProbe's WP value is folded into nearby probe location values before WorstProbe is dropped.
 * Listed 501-only enum values become "None", the root's version attributes are rewritten and its
 * default xmlns declaration is removed. The result is serialized to UTF-8 without formatting.
 * Every step edits the same XDocument in sequence.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Privevex.Noah.ActionConverters
{
    internal class Converter501To500
    {
        internal byte[] Convert(byte[] publicData)
        {
            var document = XDocumentUtils.UpdateDefaultNamespace(XDocumentUtils.GetXDocument(publicData), XNamespace.Get("http://www.privevex.com/standards/13887-2/1"));
            Delete501Elements(document);
            ComplexUpdates501Elements(document);
            Update501EnumValues(document);
            UpdateRootElementAttributes(document);
            UpdateRootNameSpaces(document);

            return XDocumentUtils.GetByteArray(document, SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Removes each element, with its whole subtree, whose local name is in the list. Matching
        /// ignores namespace and position, so a same-named element anywhere in the document is
        /// removed. The Remove extension collects the matches before detaching them, so querying
        /// and removing in one statement is allowed.
        /// </summary>
        private void Delete501Elements(XDocument doc)
        {
            string[] elements = { "Placements", "Median", "RowNumber", "Landmark", "Quadrant", "Level", "Grey", "Hamonic" };
            foreach (var elementName in elements)
            {
                doc.Descendants().Where(p => p.Name.LocalName == elementName)
                    .Remove();
            }
        }

        private void ComplexUpdates501Elements(XDocument doc)
        {
            // For each WorstProbe, the value of its last WP descendant wins, because later matches
            // overwrite earlier ones. That value is then written to every leaf PROBELocationValue
            // under the WorstProbe's parent, including any inside WorstProbe itself. Example: WP
            // values "2" then "5" set every such location to "5". Without a WP nothing is changed.
            foreach (var element in doc.Descendants().Where(e => e.Name.LocalName == "WorstProbe"))
            {
                string worstProbeValue = null;
                foreach (var child in element.Descendants())
                {
                    if (child.Name.LocalName == "WP")
                    {
                        worstProbeValue = child.Value;
                    }
                }

                if (element.Parent != null)
                {
                    //Update probe location value
                    foreach (var location in element.Parent.Descendants().Where(p => !p.HasElements))
                    {
                        if (location.Name.LocalName == "PROBELocationValue" && worstProbeValue != null)
                            location.SetValue(worstProbeValue);
                    }
                }
            }

            //Remove WORST Probe element
            doc.Descendants().Where(e => e.Name.LocalName == "WorstProbe").Remove();
        }

        /// <summary>
        /// Sets an existing Version attribute to "500" and an existing ConvertedFromDataStandard
        /// attribute to "501". Absent attributes are not added.
        /// </summary>
        private void UpdateRootElementAttributes(XDocument doc)
        {
            if (doc.Root == null) return;
            foreach (var rootAttribute in doc.Root.Attributes().ToList())
            {
                if (rootAttribute.Name.LocalName.Equals("Version"))
                {
                    rootAttribute.SetValue("500");
                }
                else if (rootAttribute.Name.LocalName.Equals("ConvertedFromDataStandard"))
                {
                    rootAttribute.SetValue("501");
                }
                else if (rootAttribute.Name.LocalName.Equals("ConvertedFromDataStandard"))
                {
                    rootAttribute.SetValue("501");
                }
            }
        }

        /// <summary>
        /// In LINQ to XML only the default namespace declaration has the local name "xmlns";
        /// prefixed declarations such as xmlns:xsi use the prefix as their local name and are kept.
        /// Element names still carry their namespace after this removal.
        /// </summary>
        private void UpdateRootNameSpaces(XDocument doc)
        {
            if (doc.Root == null) return;
            foreach (var rootnamespaceAttribute in doc.Root.Attributes().ToList())
            {
                if (rootnamespaceAttribute.Name.LocalName.Equals("xmlns"))
                {
                    rootnamespaceAttribute.Remove();
                }
            }
        }

        /// <summary>
        /// An element with one of the two listed local names has its value replaced by "None" only
        /// when its whole text equals one of the listed values. Example: an element whose text is
        /// "XLR-3" becomes "None", while a value not in the list is kept unchanged.
        /// </summary>
        private void Update501EnumValues(XDocument doc)
        {
            var elementNames = new[] { "Attenuator_Headphone_PROBE_PROBE_To_Tympanic_Membrane_Difference_Type_Speaker", "LFSIPassFailResult" };
            var valuesToUpdate = new[] { "CustomPupilMEL", "Other", "NonCalibratedBCL", "CustomReceiverFrequencyResponseCorrections", "Custom_PreemphasisGainType", "NaturalSoundMELS", "MultiFrequency_Autometric_Revised_1978", "CustomProbeMicMELautoREC", "XLR-3", "Custom_PreemphasisFrequencyType" };

            foreach (var elementName in elementNames)
            {
                foreach (var element in doc.Descendants().Where(p => p.Name.LocalName == elementName))
                {
                    if (valuesToUpdate.Contains(element.Value))
                    {
                        element.SetValue("None");
                    }
                }
            }
        }
    }
}
