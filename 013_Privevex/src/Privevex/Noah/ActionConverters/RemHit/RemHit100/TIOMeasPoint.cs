/*
 * Holds one input/output level pair and converts it between a binary record of two 16-bit values
 * and XML elements. A value of -32767 marks a level as unset: the constructor starts both fields
 * there, and the XML writer leaves out any field that still holds it.
 */
using System.Xml;
using System.Collections.Generic;
using Privevex.Noah.ActionConverters.Utility;

/* struct TIOMeasPoint
 * {
 *     short Input;  //測定入力レベル
 *     short Output; //出力レベル
 * };
 */

namespace Privevex.Noah.ActionConverters.RemHit.RemHit100
{
    public class TIOMeasPoint
    {
        public short Input;
        public short Output;

        // inline Ignore List
        List<string> parseerrors = new List<string>();

        public TIOMeasPoint()
        {
            Input = -32767;
            Output = -32767;
        }

        /// <summary>
        /// Reads Input and then Output, the same order Encode(BlobWriter) writes them; if either
        /// side is reordered, the two values swap on a round trip.
        /// </summary>
        internal void Decode(BlobReader br)
        {
            Input = br.ReadInt16();
            Output = br.ReadInt16();
        }

        internal void Encode(BlobWriter bw)
        {
            bw.Write(Input);
            bw.Write(Output);
        }

        internal bool Encode(NoahXmlWriter stream)
        {
            // Levels are held in tenths, so a stored 655 is written as 65.5.
            if(Input != -32767) stream.WriteElementString("Input", Input / 10.0, 1);
            if(Output != -32767) stream.WriteElementString("Output", Output / 10.0, 1);

            foreach (string p in parseerrors)
                stream.WriteComment(p);

            return true;
        }

        internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
        {
            if (n == null) return;
            // Input
            Input = NoahXmlReader.getShortElement(n, "Input", nsmgr, 0, 10);
            // Output
            Output = NoahXmlReader.getShortElement(n, "Output", nsmgr, 0, 10);
        }
    }
}
