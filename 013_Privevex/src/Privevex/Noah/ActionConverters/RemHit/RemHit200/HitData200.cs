/*
 * Gathers every measurement group of a device record and converts the whole set to and from a
 * binary blob and XML. Each group has two slots, except attack/recover, which has four. Binary
 * Decode and Encode walk the groups in the same fixed order and hand each slot to its element. Any
 * bytes left after the last group are kept as extension data and written back unchanged. XML
 * Encode nests the groups inside a Measures element with Begin/EndBegin pairs, so empty trailing
 * slots and empty groups are dropped. XML Decode refills slots by position.
 */
using Privevex.Noah.ActionConverters.Utility;
using System;
using System.Xml;

namespace Privevex.Noah.ActionConverters.RemHit.RemHit200
{
    /// <summary>
    /// measuremnt data
    /// </summary>
    public class HitData200
    {
        /// <summary>
        /// Each array is created at a fixed length in the constructor and every slot gets an
        /// object, so the codecs index without null checks. The binary layout follows these
        /// lengths, so changing one shifts every group after it.
        /// </summary>
        public TFreqMeas[] SPL90;
        public TFreqMeas[] FullOnGain;
        public TFreqMeas[] FreqResp;
        public TBatMeas[] Battery;
        public TTHDDistMeas[] HarmDistortion;
        public TTIMDistMeas[] InterDistortion;
        public EINMeas[] EquivInputNoise;
        public TIOMeas[] IOMeas;
        public TARMeas[] AttackRecover;
        public TFreqMeas[] InductionCoil;

        /// <summary>
        /// Bytes that follow the fixed groups in the binary blob, or null when there are none. In
        /// XML they are carried as base64.
        /// </summary>
        public byte[] extensiondata;

        public HitData200()
        {
            SPL90 = new TFreqMeas[2];
            FullOnGain = new TFreqMeas[2];
            FreqResp = new TFreqMeas[2];
            Battery = new TBatMeas[2];
            HarmDistortion = new TTHDDistMeas[2];
            InterDistortion = new TTIMDistMeas[2];
            EquivInputNoise = new EINMeas[2];
            IOMeas = new TIOMeas[2];
            // Attack/recover is the only group with four slots rather than two.
            AttackRecover = new TARMeas[4];
            InductionCoil = new TFreqMeas[2];

            for (int i = 0; i < SPL90.Length; i++)
            {
                SPL90[i] = new TFreqMeas();
            }
            for (int i = 0; i < FullOnGain.Length; i++)
            {
                FullOnGain[i] = new TFreqMeas();
            }
            for (int i = 0; i < FreqResp.Length; i++)
            {
                FreqResp[i] = new TFreqMeas();
            }
            for (int i = 0; i < Battery.Length; i++)
            {
                Battery[i] = new TBatMeas();
            }
            for (int i = 0; i < HarmDistortion.Length; i++)
            {
                HarmDistortion[i] = new TTHDDistMeas();
            }
            for (int i = 0; i < InterDistortion.Length; i++)
            {
                InterDistortion[i] = new TTIMDistMeas();
            }
            for (int i = 0; i < EquivInputNoise.Length; i++)
            {
                EquivInputNoise[i] = new EINMeas();
            }
            for (int i = 0; i < IOMeas.Length; i++)
            {
                IOMeas[i] = new TIOMeas();   // Input/output meting (NrrThs) 96-8-98
            }
            for(int i = 0; i < AttackRecover.Length; i++)
            {
                AttackRecover[i] = new TARMeas();  // attack/recover tijden
            }
            for (int i = 0; i < InductionCoil.Length; i++)
            {
                InductionCoil[i] = new TFreqMeas();    // induction coil measurements
            }
        }

        internal void Decode(BlobReader br)
        {
            // MeasDat bestaat standaard uit vaste meetcondities en de meetgegevens. De lengte
            // is niet specifiek voor wat altijd of wel of niet is ingevuld. Daardoor komt het
            // bij het laden van de gegevens in het pakket van de MeasDat ook voor, dat de gegevens
            // al op zijn als de structuur nog maar gedeeltelijk is gelezen. Geen datastroom 
            // voorbij de laatst ingevulde gegevens opvragen !
            //
            for (int i = 0; i < SPL90.Length; i++)
            {
                // The group order here must match Encode exactly, because the blob carries no
                // tags. Each element reads its part from where the previous one stopped.
                SPL90[i].Decode(br);
            }
            for (int i = 0; i < FullOnGain.Length; i++)
            {
                FullOnGain[i].Decode(br);
            }
            for (int i = 0; i < FreqResp.Length; i++)
            {
                FreqResp[i].Decode(br);
            }
            for (int i = 0; i < Battery.Length; i++)
            {
                Battery[i].Decode(br);
            }
            for (int i = 0; i < HarmDistortion.Length; i++)
            {
                HarmDistortion[i].Decode(br);
            }
            for (int i = 0; i < InterDistortion.Length; i++)
            {
                InterDistortion[i].Decode(br);
            }
            for (int i = 0; i < EquivInputNoise.Length; i++)
            {
                EquivInputNoise[i].Decode(br);
            }
            for (int i = 0; i < IOMeas.Length; i++)
            {
                IOMeas[i].Decode(br);
            }
            for (int i = 0; i < AttackRecover.Length; i++)
            {
                AttackRecover[i].Decode(br);    // Attack/recovery-toevoeging
            }
            for (int i = 0; i < InductionCoil.Length; i++)
            {
                InductionCoil[i].Decode(br);    // Induction coil measurements
            }

            // extension data
            var len = br.BaseStream.Length - br.BaseStream.Position;
            // Whatever remains between the stream's current position and its length becomes
            // extension data. For example, a blob 10 bytes longer than the fixed groups yields a
            // 10-byte array.
            if (len > 0)
            {
                extensiondata = br.ReadBytes((int)len);
            }
            else
            {
                // Set to null so that a reused object does not keep extension bytes from an
                // earlier blob.
                extensiondata = null;
            }

        }

        internal void Encode(BlobWriter bw)
        {
            // Writes the groups in the same order Decode reads them, so a change to one method
            // must be made in the other.
            for (int i = 0; i < SPL90.Length; i++)
            {
                SPL90[i].Encode(bw);
            }
            
            for (int i = 0; i < FullOnGain.Length; i++)
            {
                FullOnGain[i].Encode(bw);
            }
            
            for (int i = 0; i < FreqResp.Length; i++)
            {
                FreqResp[i].Encode(bw);
            }
            
            for (int i = 0; i < Battery.Length; i++)
            {
                Battery[i].Encode(bw);
            }
            
            for (int i = 0; i < HarmDistortion.Length; i++)
            {
                HarmDistortion[i].Encode(bw);
            }
            
            for (int i = 0; i < InterDistortion.Length; i++)
            {
                InterDistortion[i].Encode(bw);
            }
            
            for (int i = 0; i < EquivInputNoise.Length; i++)
            {
                EquivInputNoise[i].Encode(bw);
            }
            
            for (int i = 0; i < IOMeas.Length; i++)
            {
                IOMeas[i].Encode(bw);
            }
            
            for (int i = 0; i < AttackRecover.Length; i++)
            {
                AttackRecover[i].Encode(bw);
            }
            
            for (int i = 0; i < InductionCoil.Length; i++)
            {
                InductionCoil[i].Encode(bw);
            }
            // Extension bytes go last, after the fixed groups, which is where Decode takes them
            // from.
            if (extensiondata != null)
            {
                bw.Write(extensiondata);
            }
        }

        /// <summary>
        /// Each group is wrapped in Begin/EndBegin twice. The inner pair drops an element that has
        /// no data, unless a later element of the group has data: its pair stays open until then,
        /// so that Decode, which reads the elements by position, finds each in its slot. The outer
        /// pair drops the whole group when none of its elements had data.
        /// Always returns true, so Measures is always written.
        /// </summary>
        internal bool Encode(NoahXmlWriter stream)
        {
            stream.WriteStartElement("Measures");
            var filled = false;
            // The inner pairs left open for empty elements.
            var open = 0;
            // Outer pair for the spl90 group.
            stream.Begin();
            for (int i = 0; i < SPL90.Length; i++)
            {
                var filled2 = false;
                stream.Begin();
                stream.WriteStartElement("spl90");
                // An element counts as filled when its own Encode reports data.
                if (SPL90[i].Encode(stream))
                {
                    filled2 = true;
                    filled = true;
                }
                stream.WriteEndElement();
                // This element's inner pair is now pending, together with any earlier empty ones.
                open++;
                // A filled element closes every pending pair as kept. With slot 0 empty and slot 1
                // filled, open reaches 2 at slot 1 and both pairs close with true. The empty slot
                // 0 is still written, so slot 1's data stays second.
                for (; filled2 && open > 0; open--)
                    stream.EndBegin(true);
            }
            // Pairs still open after the last element belong to trailing empty elements and are
            // closed as dropped. With slot 0 filled and slot 1 empty, slot 1 leaves open at 1 and
            // is discarded here. This also returns open to 0, which the next group relies on
            // because all groups share the counter.
            for (; open > 0; open--)
                stream.EndBegin(false);
            // Drops the whole spl90 group when no element had data.
            stream.EndBegin(filled);

            // Each following group repeats the same pattern under its own element name. filled is
            // reset per group, and open is already 0 here.
            filled = false;
            stream.Begin();
            for (int i = 0; i < FullOnGain.Length; i++)
            {
                var filled2 = false;
                stream.Begin();
                stream.WriteStartElement("fog");
                if (FullOnGain[i].Encode(stream))
                {
                    filled2 = true;
                    filled = true;
                }
                stream.WriteEndElement();
                open++;
                for (; filled2 && open > 0; open--)
                    stream.EndBegin(true);
            }
            for (; open > 0; open--)
                stream.EndBegin(false);
            stream.EndBegin(filled);

            filled = false;
            stream.Begin();
            for (int i = 0; i < FreqResp.Length; i++)
            {
                var filled2 = false;
                stream.Begin();
                stream.WriteStartElement("fr");
                if (FreqResp[i].Encode(stream))
                {
                    filled2 = true;
                    filled = true;
                }
                stream.WriteEndElement();
                open++;
                for (; filled2 && open > 0; open--)
                    stream.EndBegin(true);
            }
            for (; open > 0; open--)
                stream.EndBegin(false);
            stream.EndBegin(filled);

            filled = false;
            stream.Begin();
            for (int i = 0; i < Battery.Length; i++)
            {
                var filled2 = false;
                stream.Begin();
                stream.WriteStartElement("batt");
                // When Definitions.bDontStripUnusedData is set, every battery element counts as
                // filled whatever it holds. Both batt elements and their group are then kept even
                // when empty. No other group checks this flag.
                if (Battery[i].Encode(stream) || Definitions.bDontStripUnusedData)
                {
                    filled2 = true;
                    filled = true;
                }
                stream.WriteEndElement();
                open++;
                for (; filled2 && open > 0; open--)
                    stream.EndBegin(true);
            }
            for (; open > 0; open--)
                stream.EndBegin(false);
            stream.EndBegin(filled);

            filled = false;
            stream.Begin();
            for (int i = 0; i < HarmDistortion.Length; i++)
            {
                var filled2 = false;
                stream.Begin();
                stream.WriteStartElement("thd");
                if (HarmDistortion[i].Encode(stream))
                {
                    filled2 = true;
                    filled = true;
                }
                stream.WriteEndElement();
                open++;
                for (; filled2 && open > 0; open--)
                    stream.EndBegin(true);
            }
            for (; open > 0; open--)
                stream.EndBegin(false);
            stream.EndBegin(filled);

            filled = false;
            stream.Begin();
            for (int i = 0; i < InterDistortion.Length; i++)
            {
                var filled2 = false;
                stream.Begin();
                stream.WriteStartElement("tim");
                if (InterDistortion[i].Encode(stream))
                {
                    filled2 = true;
                    filled = true;
                }
                stream.WriteEndElement();
                open++;
                for (; filled2 && open > 0; open--)
                    stream.EndBegin(true);
            }
            for (; open > 0; open--)
                stream.EndBegin(false);
            stream.EndBegin(filled);

            filled = false;
            stream.Begin();
            for (int i = 0; i < EquivInputNoise.Length; i++)
            {
                var filled2 = false;
                stream.Begin();
                stream.WriteStartElement("ein");
                if (EquivInputNoise[i].Encode(stream))
                {
                    filled2 = true;
                    filled = true;
                }
                stream.WriteEndElement();
                open++;
                for (; filled2 && open > 0; open--)
                    stream.EndBegin(true);
            }
            for (; open > 0; open--)
                stream.EndBegin(false);
            stream.EndBegin(filled);

            filled = false;
            stream.Begin();
            for (int i = 0; i < IOMeas.Length; i++)
            {
                var filled2 = false;
                stream.Begin();
                stream.WriteStartElement("io");
                if (IOMeas[i].Encode(stream))
                {
                    filled2 = true;
                    filled = true;
                }
                stream.WriteEndElement();
                open++;
                for (; filled2 && open > 0; open--)
                    stream.EndBegin(true);
            }
            for (; open > 0; open--)
                stream.EndBegin(false);
            stream.EndBegin(filled);

            filled = false;
            stream.Begin();
            for (int i = 0; i < AttackRecover.Length; i++)
            {
                var filled2 = false;
                stream.Begin();
                // With four slots, up to three empty ar elements can be pending before a filled
                // one keeps them.
                stream.WriteStartElement("ar");
                if (AttackRecover[i].Encode(stream))
                {
                    filled2 = true;
                    filled = true;
                }
                stream.WriteEndElement();
                open++;
                for (; filled2 && open > 0; open--)
                    stream.EndBegin(true);
            }
            for (; open > 0; open--)
                stream.EndBegin(false);
            stream.EndBegin(filled);

            filled = false;
            stream.Begin();
            for (int i = 0; i < InductionCoil.Length; i++)
            {
                var filled2 = false;
                stream.Begin();
                stream.WriteStartElement("ic");
                if (InductionCoil[i].Encode(stream))
                {
                    filled2 = true;
                    filled = true;
                }
                stream.WriteEndElement();
                open++;
                for (; filled2 && open > 0; open--)
                    stream.EndBegin(true);
            }
            for (; open > 0; open--)
                stream.EndBegin(false);
            stream.EndBegin(filled);

            // Closes Measures. Extension data is written after it as a sibling, which is where
            // Decode looks for it.
            stream.WriteEndElement();
            // An empty array is treated like null, and nothing is written.
            if (extensiondata!=null && extensiondata.Length>0)
            {
                stream.WriteBase64Element("extensiondata", extensiondata);
            }
            return true;
        }

        internal void Decode(System.Xml.XmlNode srcnode, System.Xml.XmlNamespaceManager nsmgr)
        {
            if (srcnode == null)
                return;
            // Without a Measures element, every group keeps its current values, but extension data
            // is still read.
            XmlNode measuresnode = srcnode.SelectSingleNode("Measures", nsmgr);
            if (measuresnode != null)
            {
                var nodelist = measuresnode.SelectNodes("spl90", nsmgr);
                if (nodelist != null)
                {
                    int idx = 0;
                    foreach (XmlNode n2 in nodelist)
                    {
                        // Elements are matched to slots by document order. Encode drops only
                        // trailing empty elements, so the nth spl90 element belongs to slot n.
                        // Slots with no element keep their current values, which are the
                        // constructor defaults on a fresh object.
                        SPL90[idx++].Decode(n2, nsmgr);
                    }
                }

                // The remaining groups follow the same positional rule, each under its own element
                // name.
                nodelist = measuresnode.SelectNodes("fog", nsmgr);
                if (nodelist != null)
                {
                    int idx = 0;
                    foreach (XmlNode n2 in nodelist)
                    {
                        FullOnGain[idx++].Decode(n2, nsmgr);
                    }
                }

                nodelist = measuresnode.SelectNodes("fr", nsmgr);
                if (nodelist != null)
                {
                    int idx = 0;
                    foreach (XmlNode n2 in nodelist)
                    {
                        FreqResp[idx++].Decode(n2, nsmgr);
                    }
                }

                nodelist = measuresnode.SelectNodes("batt", nsmgr);
                if (nodelist != null)
                {
                    int idx = 0;
                    foreach (XmlNode n2 in nodelist)
                    {
                        Battery[idx++].Decode(n2, nsmgr);
                    }
                }

                nodelist = measuresnode.SelectNodes("thd", nsmgr);
                if (nodelist != null)
                {
                    int idx = 0;
                    foreach (XmlNode n2 in nodelist)
                    {
                        HarmDistortion[idx++].Decode(n2, nsmgr);
                    }
                }

                nodelist = measuresnode.SelectNodes("tim", nsmgr);
                if (nodelist != null)
                {
                    int idx = 0;
                    foreach (XmlNode n2 in nodelist)
                    {
                        InterDistortion[idx++].Decode(n2, nsmgr);
                    }
                }

                nodelist = measuresnode.SelectNodes("ein", nsmgr);
                if (nodelist != null)
                {
                    int idx = 0;
                    foreach (XmlNode n2 in nodelist)
                    {
                        EquivInputNoise[idx++].Decode(n2, nsmgr);
                    }
                }

                nodelist = measuresnode.SelectNodes("io", nsmgr);
                if (nodelist != null)
                {
                    int idx = 0;
                    foreach (XmlNode n2 in nodelist)
                    {
                        IOMeas[idx++].Decode(n2, nsmgr);
                    }
                }

                nodelist = measuresnode.SelectNodes("ar", nsmgr);
                if (nodelist != null)
                {
                    int idx = 0;
                    foreach (XmlNode n2 in nodelist)
                    {
                        // ar fills up to four slots; every other group fills up to two.
                        AttackRecover[idx++].Decode(n2, nsmgr);
                    }
                }

                nodelist = measuresnode.SelectNodes("ic", nsmgr);
                if (nodelist != null)
                {
                    int idx = 0;
                    foreach (XmlNode n2 in nodelist)
                    {
                        InductionCoil[idx++].Decode(n2, nsmgr);
                    }
                }
            }
            // Read from srcnode rather than Measures, because Encode writes it outside that
            // element.
            var extensiondatanode = srcnode.SelectSingleNode("extensiondata", nsmgr);
            if (extensiondatanode != null)
            {
                var s = extensiondatanode.InnerText;
                // Missing or blank text leaves extensiondata as it was, so on a fresh object it
                // stays null.
                if (!string.IsNullOrWhiteSpace(s))
                {
                    // Convert.FromBase64String throws FormatException when the text is not valid
                    // base64.
                    extensiondata = Convert.FromBase64String(s);
                }
            }
        }
    }
}
