/*
 * Writes XML to a stream through an XmlTextWriter, with an optional stack of in-memory buffers in
 * front of it. Begin pushes a buffer, and every proxy write then goes to the newest one. Commit
 * pastes that buffer's text into the level below it (or into the stream writer), while Rollback
 * throws it away. A caller can therefore build a fragment and decide afterwards whether to keep
 * it. The proxy methods add Prefix and DefaultNameSpace when a namespace is set, skip empty
 * values, and replace characters XML cannot hold. Reformat is separate: it re-indents an XML
 * stream that is already complete.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Privevex.Noah.ActionConverters.Utility
{
    public class NoahXmlWriter : IDisposable
    {
        /// <summary>
        /// When this is not blank, every element and attribute written through the proxies is
        /// placed in this namespace with Prefix. When it is blank, names are written without a
        /// namespace.
        /// </summary>
        public string DefaultNameSpace { get; set; }
        public string Prefix { get; set; }
        #region Writer helper classes

        // Special StringWriterWithEncoding that adds additional support for encoding
        public class StringWriterWithEncoding : StringWriter
        {
            /// <summary>
            /// The encoding reported to the XmlTextWriter in place of StringWriter's default
            /// UTF-16, so any XML declaration written into a buffer names UTF-8.
            /// </summary>
            private readonly Encoding encoding;

            public StringWriterWithEncoding(StringBuilder builder, Encoding encoding)
                : base(builder)
            {
                this.encoding = encoding;
            }

            public override Encoding Encoding => encoding;
        }

        /// <summary>
        /// One level of the Begin/Commit stack: an XmlTextWriter that writes into its own string
        /// buffer, which Commit later reads as text.
        /// </summary>
        public class MyWriter : IDisposable
        {
            private bool disposed;
            private readonly StringWriterWithEncoding stringWriter;

            public void Dispose()
            {
                InternalDispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void InternalDispose(bool disposing)
            {
                if (disposed) return;
                // Closing the XmlTextWriter also closes the StringWriter under it. The disposed
                // flag makes a second call do nothing, and the finalizer path does not touch the
                // writer.
                if (disposing && (outputter != null))
                    outputter.Close();
                disposed = true;
            }

            ~MyWriter()
            {
                InternalDispose(false);
            }
            public XmlTextWriter outputter { get; private set; }

            public MyWriter()
            {
                stringWriter = new StringWriterWithEncoding(new StringBuilder(), Encoding.UTF8);
                outputter = new XmlTextWriter(stringWriter);
            }
            /// <summary>
            /// Uses 'new', so this runs only through a MyWriter-typed reference, as in Commit.
            /// Through an object reference, the default object ToString runs instead.
            /// </summary>
            public new string ToString()
            {
                return stringWriter.ToString();
            }
        }

        #endregion Writer helper classes

        #region Writers
        /// <summary>
        /// Used as a stack: the last entry is the innermost open sequence. When the list is empty,
        /// writes go straight to the stream writer.
        /// </summary>
        private readonly List<MyWriter> writers;

        /// <summary>
        /// Start a write sequence
        /// </summary>
        public void Begin()
        {
            MyWriter newWriter = new MyWriter();

            writers.Add(newWriter);
        }

        /// <summary>
        /// Picks where every proxy call writes: the newest buffer if there is one, otherwise the
        /// stream writer.
        /// </summary>
        private XmlTextWriter output
        {
            get
            {
                if (writers.Count > 0)
                    return writers[writers.Count - 1].outputter;
                return baseoutput;
            }
        }
        /// <summary>
        /// Writes to the stream given to the constructor; Close and Dispose set it to null.
        /// </summary>
        XmlTextWriter baseoutput;

        /// <summary>
        /// Commit a write sequence
        /// </summary>
        public void Commit()
        {
            if (writers.Count > 0)
            {
                // WriteRaw copies the buffered text verbatim, with no escaping or state checks,
                // into the parent buffer when two or more levels exist, or else into the stream
                // writer. Example: with three levels open, the third buffer's text is appended to
                // the second buffer.
                if (writers.Count > 1)
                    writers[writers.Count - 2].outputter.WriteRaw(writers[writers.Count - 1].ToString());
                else
                    baseoutput.WriteRaw(writers[writers.Count - 1].ToString());
                // Dispose and pop only after the text has been copied, so the content is not lost.
                // Calling Commit on an empty stack does nothing.
                writers[writers.Count - 1].Dispose();
                writers.RemoveAt(writers.Count - 1);
            }
        }
        /// <summary>
        /// Rollback a write sequence
        /// </summary>
        public void Rollback()
        {
            if (writers.Count > 0)
            {
                // Discards the newest buffer and everything written into it since the matching
                // Begin; no text reaches the lower level.
                writers[writers.Count - 1].Dispose();
                writers.RemoveAt(writers.Count - 1);
            }
        }
        /// <summary>
        /// Ends the newest sequence and returns whether its content was kept. The content is kept
        /// if bCommit is true or Definitions.bDontStripUnusedData is set. Example: with bCommit
        /// false and the flag clear, the buffer is rolled back and false is returned.
        /// </summary>
        public bool EndBegin(bool bCommit)
        {
            if (bCommit || Definitions.bDontStripUnusedData)
            {
                Commit();
            }
            else
            {
                Rollback();
            }
            return (bCommit || Definitions.bDontStripUnusedData);
        }

        #endregion Writers

        /// <summary>
        /// Create a new instance using the specified stream
        /// </summary>
        /// <param name="stream"></param>
        public NoahXmlWriter(Stream stream)
        {
            writers = new List<MyWriter>();
            baseoutput = new XmlTextWriter(stream, Encoding.UTF8);
        }

        /// <summary>
        /// Close the instance removing all writers that might be in an inconsistent state
        /// </summary>
        public void Close()
        {
            // Flushes and closes the stream writer, then sets it to null so that a second Close
            // does nothing. The buffer stack is not touched.
            if (baseoutput != null)
            {
                baseoutput.Flush();
                baseoutput.Close();
                baseoutput = null;
            }
        }

        public void Dispose()
        {
            publicDispose(disposing: true);
        }

        private bool _disposed;
        private void publicDispose(bool disposing)
        {
            // The _disposed flag makes repeated Dispose calls do nothing. After Close, baseoutput
            // is already null, so Dispose only sets the flag.
            if (!_disposed)
            {
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                    if (baseoutput != null)
                    {
                        baseoutput.Close();
                        baseoutput = null;
                    }
                }

                _disposed = true;
            }
        }

        #region Proxy Methods (Saves typing more things)

        /// <summary>
        /// Proxy to Output.WriteComment
        /// </summary>
        /// <param name="comment">Comment to write</param>
        public void WriteComment(string comment)
        {
            // Like every proxy below, this writes to the current output, which is the innermost
            // open sequence.
            output.WriteComment(comment);
        }
        /// <summary>
        /// Proxy to Output.WriteNameSpace
        /// </summary>
        public void WriteNS(string prefix, string ns)
        {
            // The prefix argument becomes the attribute's local name with no namespace, so the
            // caller passes the full attribute name (for example "xmlns"), and ns is written as
            // its value.
            output.WriteAttributeString(prefix, null, ns);
        }

        /// <summary>
        /// Proxy to Output.WriteAttributeString
        /// </summary>
        /// <param name="attributename">Attribute Name</param>
        /// <param name="value">Attribut Value</param>
        public void WriteAttributeString(string attributename, string value)
        {
            // A null or empty value writes no attribute at all, not even an empty one.
            if (!String.IsNullOrEmpty(value))
            {
                bool bHadInvalid;
                // Invalid characters become '?', and a comment marks the change when no start
                // tag is open.
                value = CleanInvalidXmlChars(value, out bHadInvalid);
                if (bHadInvalid && output.WriteState != WriteState.Element)
                {
                    // A comment written while the current element is still open would close the
                    // start tag, so it is only written outside one.
                    output.WriteComment("Invalid characters found and removed");
                }
                // Chooses a plain attribute or a namespaced one with Prefix, following the same
                // rule as elements.
                if (String.IsNullOrWhiteSpace(DefaultNameSpace))
                    output.WriteAttributeString(attributename, value);
                else
                    output.WriteAttributeString(Prefix, attributename, DefaultNameSpace, value);
            }
        }

        /// <summary>
        /// Proxy to Output.WriteAttributeString with a DateTime converted to string
        /// </summary>
        /// <param name="attributename">Attribute Name</param>
        /// <param name="value">Attribut Value</param>
        public void WriteAttributeString(string attributename, DateTime value,bool bIncludeTime, bool AsNoah3)
        {
            // DateTime.MinValue stands for no date, so nothing is written.
            if (value != DateTime.MinValue)
            {
                string[] formats = {"yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd",  "yyyy-MM-ddTHH:mm:ss+01:00", "yyyy-MM-ddTHH:mm:ss-01:00"};
                if (AsNoah3)
                {
                    formats = new[] { "dd/MM/yyyy HH:mm:ss", "yyyy-MM-dd", "yyyy-M-d",  "yyyy-MM-ddTHH:mm:ss" };
                }
                // Only the first two formats are read. With a time, the output is
                // "yyyy-MM-ddTHH:mm:ss", or "dd/MM/yyyy HH:mm:ss" when AsNoah3 is set; without a
                // time, it is "yyyy-MM-dd" in both cases. InvariantCulture keeps '/' and ':'
                // literal.
                if (bIncludeTime)
                    WriteAttributeString(attributename, value.ToString(formats[0], CultureInfo.InvariantCulture));
                else
                    WriteAttributeString(attributename, value.ToString(formats[1], CultureInfo.InvariantCulture));
            }
        }

        public void WriteAttributeString(string attributename, DateTime value, bool AsNoah3)
        {
            WriteAttributeString(attributename,value,bIncludeTime: true, AsNoah3: AsNoah3);
        }

        /// <summary>
        /// Proxy to Output.WriteAttributeString but with a bool converted to a string, "true" "false"
        /// </summary>
        /// <param name="attributename"></param>
        /// <param name="value"></param>
        public void WriteAttributeString(string attributename, bool value)
        {
            // Writes lowercase "true" and "false", unlike bool.ToString, which gives "True" and
            // "False".
            WriteAttributeString(attributename, value ? "true" : "false");
        }
        /// <summary>
        /// Proxy to Output.WriteAttributeString but with an int converted to a string
        /// </summary>
        /// <param name="attributename"></param>
        /// <param name="value"></param>
        public void WriteAttributeString(string attributename, int value)
        {
            WriteAttributeString(attributename, value.ToString());
        }

        /// <summary>
        /// Proxy to Output.WriteElementString
        /// </summary>
        /// <param name="elementname"></param>
        /// <param name="value"></param>
        /// <param name="evennull"></param>
        public void WriteElementString(string elementname, string value, bool evennull = false)
        {
            // Null or empty values are skipped unless evennull is set; in that case a null becomes
            // an empty element.
            if (!String.IsNullOrEmpty(value) || evennull)
            {
                if (value == null)
                {
                    value = "";
                }
                else
                {
                    bool bHadInvalid;
                    value = CleanInvalidXmlChars(value, out bHadInvalid);
                    if (bHadInvalid)
                    {
                        // The element has not been started yet, so the comment is placed just
                        // before it.
                        output.WriteComment("Invalid characters found and removed");
                    }
                }
                if (String.IsNullOrWhiteSpace(DefaultNameSpace))
                    output.WriteElementString(elementname, value);
                else
                    output.WriteElementString(Prefix, elementname, DefaultNameSpace, value);
            }
        }

        /// <summary>
        /// Proxy to Output.WriteElementString converting it to string
        /// </summary>
        /// <param name="elementname"></param>
        /// <param name="value"></param>
        public void WriteElementString(string elementname, DateTime value, bool bIncludeTime=true, bool evennull = false)
        {
            // For MinValue, an empty string is passed on with evennull, so an empty element
            // appears only if evennull is set.
            if (value != DateTime.MinValue)
            {
                string[] formats = {"yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss+02:00", "yyyy-MM-ddTHH:mm:ss-02:00"};

                // Take away all the tick values, to prevent string rounding errors
                if (bIncludeTime)
                    WriteElementString(elementname, value.ToString(formats[0], CultureInfo.InvariantCulture));
                else
                    WriteElementString(elementname, value.ToString(formats[1], CultureInfo.InvariantCulture));
            }
            else
            {
                WriteElementString(elementname, "", evennull);
            }
        }

        public void WriteElementString(string elementname, DateTime value, bool evennull = false)
        {
            WriteElementString(elementname, value, bIncludeTime: true, evennull: evennull);
        }
        /// <summary>
        /// Proxy to Output.WriteElementString converting it to string
        /// </summary>
        /// <param name="elementname"></param>
        /// <param name="value"></param>
        public void WriteElementString(string elementname, int value, bool bOmmitUndefIntValues = false)
        {
            // -32767 is skipped only when the caller asks for it and
            // Definitions.bDontStripUndefinedData is clear. Every other value is written.
            if (bOmmitUndefIntValues && (value == -32767) && !Definitions.bDontStripUndefinedData)
            {
                // dont write undef int values 
                return;
            }
            WriteElementString(elementname, value.ToString());
        }
        public void WriteElementString(string elementname, double value, int decimals)
        {
            // Builds a fixed-point format with the given number of decimals. Example: decimals 2
            // gives "0.00", so 3.14159 is written as "3.14". InvariantCulture makes the separator
            // '.'.
            WriteElementString(elementname, value.ToString(string.Format("0.{0}", "".PadLeft(decimals, '0')), CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Proxy to Output.WriteStartElement
        /// </summary>
        /// <param name="name">Element Name</param>
        public void WriteStartElement(string name)
        {
            // Starts the element in DefaultNameSpace with Prefix when a namespace is set, matching
            // the attribute and element-string proxies.
            if (String.IsNullOrWhiteSpace(DefaultNameSpace))
                output.WriteStartElement(name);
            else
                output.WriteStartElement(Prefix, name, DefaultNameSpace);
        }

        /// <summary>
        /// Proxy to Output.WriteEndElement
        /// </summary>
        public void WriteEndElement()
        {
            output.WriteEndElement();
        }

        /// <summary>
        /// Proxy to Output.WriteStartDocument
        /// </summary>
        public void WriteStartDocument()
        {
            output.WriteStartDocument();
        }

        /// <summary>
        /// Proxy to Output.WriteEndDocument
        /// </summary>
        public void WriteEndDocument()
        {
            output.WriteEndDocument();
        }

        /// <summary>
        /// Proxy to Output.WriteBinHex()
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        public void WriteBinHex(byte[] data, int offset, int length)
        {
            output.WriteBinHex(data, offset, length);
        }

        public void WriteBase64(byte[] data, int offset, int length)
        {
            output.WriteBase64(data, offset, length);
        }

        /// <summary>
        /// Writes the whole array as base64 text inside one element, using the same namespace rule
        /// as the other proxies.
        /// </summary>
        public void WriteBase64Element(string name, Byte[] data)
        {
            if (String.IsNullOrWhiteSpace(DefaultNameSpace))
            {
                output.WriteStartElement(name);
                output.WriteBase64(data, 0, data.Length);
                output.WriteEndElement();
            }
            else
            {
                output.WriteStartElement(Prefix, name, DefaultNameSpace);
                output.WriteBase64(data, 0, data.Length);
                output.WriteEndElement();
            }
        }
        #endregion Proxy Methods (Saves typing more things)

        /// <summary>
        /// Remove invalid XML characters from the given string.
        /// </summary>
        private static string CleanInvalidXmlChars(string Xml, out bool bHadInvalid)
        {
            bHadInvalid = false;
            // Null returns null with the flag left false; every other input is rebuilt character
            // by character.
            if (Xml == null) return null;

            StringBuilder sb = new StringBuilder();
            // Keeps tab, CR, LF, characters 0x20-0xD7FF and 0xE000-0xFFFD, and valid surrogate
            // pairs. A lone surrogate half (0xD800-0xDFFF) becomes '?'.
            for (int i = 0; i < Xml.Length; i++)
                if (char.IsSurrogatePair(Xml, i))
                {
                    // A valid high/low pair is copied as two chars, and i is advanced past the low
                    // half so it is not checked again on its own.
                    sb.Append(Xml[i]).Append(Xml[i + 1]);
                    i++;
                }
                else if ((Xml[i] >= 0x20 && Xml[i] <= 0xD7FF) ||
                    (Xml[i] >= 0xE000 && Xml[i] <= 0xFFFD) ||
                    (Xml[i] == '\u0009' || Xml[i] == '\r' || Xml[i] == '\n'))
                    sb.Append(Xml[i]);
                else
                {
                    sb.Append('?');
                    bHadInvalid = true;
                }
            return sb.ToString();
        }
        public static MemoryStream Reformat(Stream input)
        {
            XmlReader reader = XmlReader.Create(input);
            // Skips the declaration, whitespace and any comments before the first element, so only
            // the root element and its content are copied.
            reader.MoveToContent();
            XmlWriterSettings xs = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = @"  ",
                Encoding = Encoding.UTF8
            };
            MemoryStream output = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(output, xs);
            writer.WriteNode(reader, true);
            writer.Close();
            // The stream is returned positioned at its end, after the UTF-8 output with its
            // byte-order mark. A reader must seek to 0 first. Input that is not well-formed XML
            // throws from the reader.
            return output;
        }
    }
}
