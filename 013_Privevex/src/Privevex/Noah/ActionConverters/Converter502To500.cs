/*
 * Downgrades a format-502 audiogram XML payload to format 500. After swapping the default
 * namespace, Convert merges each SpeechAdditionalMaskingPoint's stimulus level, masking level and
 * status into the ordinary speech fields of its parent. It then deletes elements that belong only
 * to the newer format, maps certain IsLeftPrimary/IsRightPrimary values to Both, rewrites the root
 * version attributes and drops schemaLocation. The only shared state is a read-only map from
 * interval element names to the status element used both to receive a status and to place a new
 * masking level.
 */
namespace Privevex.Noah.ActionConverters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    using Utility;

    /// <summary>
    /// Class that handles conversions from 502 to lower versions
    /// </summary>
    internal class Converter502To500
    {
        /// <summary>
        /// Keyed by the local name of a masking point's parent. The value names that parent's
        /// status element. Both left interval names map to SpeechLeftStatus, and both right
        /// interval names map to SpeechRightStatus.
        /// </summary>
        private readonly Dictionary<string, string> _statusNameDictionary;

        public Converter502To500()
        {
            _statusNameDictionary = new Dictionary<string, string>
            {
                { @"SpeechLeftMaskingIntervals", @"SpeechLeftStatus" },
                { @"SpeechRightMaskingIntervals", @"SpeechRightStatus" },
                { @"SpeechLeftUncomfortableIntervals", @"SpeechLeftStatus" },
                { @"SpeechRightUncomfortableIntervals", @"SpeechRightStatus" },
                { @"SpeechMaskingIntervals", @"SpeechStatus" }
            };
        }

        internal byte[] Convert(byte[] publicData)
        {
            var doc = XDocumentUtils.UpdateDefaultNamespace(XDocumentUtils.GetXDocument(publicData), "http://www.rkb.com/NOAH/Data/5.0.0");
            // The merge must run before Delete502Elements, because that step removes the
            // SpeechAdditionalMaskingPoint and AdditionalMaskingPointStatus elements the merge
            // reads.
            ComplexUpdates502Elements(doc);
            Delete502Elements(doc);
            Update502EnumValues(doc);
            UpdateRootElementAttributes(doc);
            UpdateRootNameSpaces(doc);
            return XDocumentUtils.GetByteArray(doc, SaveOptions.DisableFormatting);
        }

        private void Delete502Elements(XDocument doc)
        {
            var deleteElements = new[] { "UserComment", "AdditionalSpeechUnMaskedMeasurementStatus", "SpeechAdditionalMaskingPoint", "AdditionalMaskingPointStatus", "IsInSituMeasureFound", "AdditionalMaskingLevelInSitu", "AdditionalStimulusLevelInSitu", "AdditionalMaskingPoint" };
            foreach (var removeElementName in deleteElements)
            {
                doc.Descendants().Where(p => p.Name.LocalName == removeElementName).Remove();
            }
        }

        private void ComplexUpdates502Elements(XDocument doc)
        {
            var additionalMaskingPointsElements = doc.Descendants().Where(e => e.Name.LocalName == "SpeechAdditionalMaskingPoint");
            foreach (var additionalMaskingPointsElement in additionalMaskingPointsElements)
            {
                var additionalMaskingPoint = new AdditionalMaskingPoint();
                // All descendants are searched, not just direct children. If a name repeats, the
                // last value read wins; a name that is missing stays null.
                foreach (var descendant in additionalMaskingPointsElement.Descendants())
                {
                    if (descendant.Name.LocalName == "AdditionalStimulusLevel")
                    {
                        additionalMaskingPoint.AdditionalStimulusLevel = descendant.Value;
                    }
                    if (descendant.Name.LocalName == "AdditionalMaskingLevel")
                    {
                        additionalMaskingPoint.AdditionalMaskingLevel = descendant.Value;
                    }
                    if (descendant.Name.LocalName == "AdditionalMaskingPointStatus")
                    {
                        additionalMaskingPoint.AdditionalMaskingPointStatus = descendant.Value;
                    }
                }
                AddorUpdateAdditionalMaskingData(additionalMaskingPointsElement, additionalMaskingPoint);
            }
            // The source elements are removed only after every parent has been updated from them.
            doc.Descendants().Where(e => e.Name.LocalName == "SpeechAdditionalMaskingPoint").Remove();
        }

        private void AddorUpdateAdditionalMaskingData(XElement element, AdditionalMaskingPoint additionalMaskingPoint)
        {
            if (element.Parent == null)
            {
                return;
            }
            var additionalMaskingpointNameSpace = element.GetDefaultNamespace();
            var parentName = element.Parent.Name.LocalName;
            // For a parent not in the map, statusTargetElement stays null and no local name
            // matches it. The status is then left untouched, and placement falls back to the
            // in-situ reference elements.
            _statusNameDictionary.TryGetValue(parentName, out var statusTargetElement);
            // The snapshot holds every descendant of the parent, including the masking point's own
            // children. Elements inserted or removed below do not appear in it.
            var siblings = element.Parent.Descendants() as IList<XElement> ?? element.Parent.Descendants().ToList();
            // SingleOrDefault throws if the parent holds more than one SpeechStimulusLevel
            // descendant.
            var speechStimulusLevelElement = siblings.SingleOrDefault(x => x.Name.LocalName == "SpeechStimulusLevel");
            if (speechStimulusLevelElement != null)
            {
                speechStimulusLevelElement.SetValue(additionalMaskingPoint.AdditionalStimulusLevel);
            }
            var speechMaskingLevelElement = siblings.SingleOrDefault(x => x.Name.LocalName == "SpeechMaskingLevel");
            if (speechMaskingLevelElement != null)
            {
                // A masking point without AdditionalMaskingLevel removes the existing
                // SpeechMaskingLevel rather than leaving its value in place.
                if (additionalMaskingPoint.AdditionalMaskingLevel != null)
                {
                    speechMaskingLevelElement.SetValue(additionalMaskingPoint.AdditionalMaskingLevel);
                }
                else
                {
                    speechMaskingLevelElement.Remove();
                }
            }
            else
            {
                // With no SpeechMaskingLevel present, the new one goes before the status element,
                // else after SpeechMaskingLevelIsInSituMeasured, else after
                // SpeechStimulusLevelIsInSituMeasured. If none of these exists, nothing is added.
                // A null level gives an empty element.
                var itemBeforeElement = siblings.FirstOrDefault(i => i.Name.LocalName == statusTargetElement);
                if (itemBeforeElement != null)
                {
                    itemBeforeElement.AddBeforeSelf(new XElement(additionalMaskingpointNameSpace + "SpeechMaskingLevel", additionalMaskingPoint.AdditionalMaskingLevel));
                }
                else
                {
                    var itemAfterElement = siblings.FirstOrDefault(i => i.Name.LocalName == "SpeechMaskingLevelIsInSituMeasured");
                    if (itemAfterElement != null)
                    {
                        itemAfterElement.AddAfterSelf(new XElement(additionalMaskingpointNameSpace + "SpeechMaskingLevel", additionalMaskingPoint.AdditionalMaskingLevel));

                    }
                    else
                    {
                        var itemReferenceElement = siblings.FirstOrDefault(i => i.Name.LocalName == "SpeechStimulusLevelIsInSituMeasured");
                        itemReferenceElement?.AddAfterSelf(new XElement(additionalMaskingpointNameSpace + "SpeechMaskingLevel", additionalMaskingPoint.AdditionalMaskingLevel));
                    }
                }
            }
            // The status is copied only when both the target element and a value exist. Example:
            // under SpeechLeftMaskingIntervals the value goes into SpeechLeftStatus.
            var speechMaskingLevelIsMeasured = siblings.SingleOrDefault(x => x.Name.LocalName == statusTargetElement);
            if (speechMaskingLevelIsMeasured != null && additionalMaskingPoint.AdditionalMaskingPointStatus != null)
            {
                speechMaskingLevelIsMeasured.SetValue(additionalMaskingPoint.AdditionalMaskingPointStatus);
            }
        }

        /// <summary>
        /// Only attributes already on the root are rewritten; missing ones are not created.
        /// </summary>
        private void UpdateRootElementAttributes(XDocument doc)
        {
            if (doc.Root == null)
            {
                return;
            }
            foreach (var attribute in doc.Root.Attributes().ToList())
            {
                if (attribute.Name.LocalName.Equals("InternalFormatVersion"))
                {
                    attribute.SetValue(@"1184273024");
                }
                else if (attribute.Name.LocalName.Equals("PublicSchemaVersion"))
                {
                    attribute.SetValue(@"5.20.1");
                }
                else if (attribute.Name.LocalName.Equals("InternalSignificantVersion"))
                {
                    attribute.SetValue("NOAH_4.32-patch1");
                }
            }
        }

        private void UpdateRootNameSpaces(XDocument doc)
        {
            if (doc.Root == null)
            {
                return;
            }
            foreach (var attribute in doc.Root.Attributes().ToList())
            {
                // The match is on local name alone, so schemaLocation is removed whatever its
                // prefix.
                if (attribute.Name.LocalName.Equals("schemaLocation"))
                {
                    attribute.Remove();
                }
            }
        }

        private void Update502EnumValues(XDocument doc)
        {
            var updateElementNames = new[] { "IsLeftPrimary", "IsRightPrimary" };
            var newEnumValues = new[] { "Status", "LeftStatus", "RightStatus", "SpeechElementStatus", "SpeechLeftMaskingIntervalsStatus", "SpeechLeftUncomfortableIntervalsStatus", "SpeechRightMaskingIntervalsStatus", "SpeechRightUncomfortableIntervalsStatus", "SpeechLeftStatus", "SpeechRightStatus" };
            foreach (var updateElementName in updateElementNames)
            {
                foreach (var element in doc.Descendants().Where(p => p.Name.LocalName == updateElementName))
                {
                    // Values matching one of these status names become Both; any other value stays
                    // as it is. Example: IsRightPrimary with text SpeechRightStatus becomes Both.
                    if (newEnumValues.Contains(element.Value))
                    {
                        element.SetValue(@"Both");
                    }
                }
            }
        }
    }
}
