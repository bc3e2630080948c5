/*
 * Wraps one System.Xml XmlWriter over a stream the caller supplies and turns attribute values,
 * dates, booleans, text and binary data into the string forms given by Noah.models.Constants. The
 * constructor creates the single writer that every method writes through. Callers open an element
 * with WriteStartElement, add attributes before any content, write child elements or Base64 data,
 * and close each start with WriteEndElement. Close or Dispose flushes and closes the writer but
 * leaves the stream open.
 */
using System;
using System.IO;
using System.Xml;


namespace NoahWebIntegration
{
    internal class NoahXmlWriter : IDisposable
    {
        /// <summary>
        /// Created once in the constructor and shared by every write method; InternalDispose closes
        /// it and sets it to null.
        /// </summary>
        private XmlWriter output;

        private Boolean _disposed;


        internal NoahXmlWriter(Stream stream)
        {
            //Create our own instance of XmlWriterSettings.
            XmlWriterSettings settings = new XmlWriterSettings();

            //Set the validation settings.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            // The encoding is looked up by name from the constant; Encoding.GetEncoding throws if
            // the name is unknown, so construction fails before a writer exists.
            settings.Encoding = System.Text.Encoding.GetEncoding(Noah.models.Constants.NOAHXMLDATAENCODING);
            // With CheckCharacters on, the writer throws on characters not allowed in XML instead
            // of writing them.
            settings.CheckCharacters = true;
            // Closing the writer therefore only flushes it; the stream stays open and is still the
            // caller's to close.
            settings.CloseOutput = false;
            settings.Indent = false;

            //Create the XmlWriter object and write some content.
            output = XmlWriter.Create(stream, settings);
        }
        internal void Close()
        {
            output.Close();
        }
        public void Dispose()
        {
            InternalDispose(true);
            GC.SuppressFinalize(this);
        }
        private void InternalDispose(Boolean disposing)
        {
            try
            {
                // Only the Dispose path closes the writer; the field is cleared in either case.
                if (disposing)
                {
                    // Release all resources
                    if (output != null)
                    {
                        output.Close();
                    }
                }
                // Release unmanaged resources
                output = null;
            }
            finally
            {
                _disposed = true;
            }
        }

        internal void WriteAttributeString(string attributename, string value)
        {
            // A null value writes no attribute at all, but an empty string still writes an empty
            // attribute.
            if (value != null)
            {
                // Each attribute name gets the NOAH_TAG_STR prefix and is written with no
                // namespace prefix or URI; this must come after WriteStartElement and before any
                // element content.
                output.WriteStartAttribute("", Noah.models.Constants.NOAH_TAG_STR + attributename, "");
                output.WriteString(value);
                output.WriteEndAttribute();
            }
        }
        internal void WriteAttributeString(string attributename, DateTime value, Boolean bIncludeTime, Boolean AsNoah3)
        {
            if (bIncludeTime)
            {
                if (AsNoah3)
                {
                    // Besonderheit Noah 3: Ohne Milisekunden
                    try
                    {
                        String realFormatString = Noah.models.Constants.NOAH_DATETIME_MASK3;
                        String formatedDT = value.ToString(realFormatString);
                        WriteAttributeString(attributename, formatedDT);
                    }
                    catch
                    {
                        // If the mask cannot format the value, the UTC time is built by hand with
                        // each part zero padded, so month 3 gives 03 and second 5 gives 05, ending
                        // in Z with no milliseconds.
                        DateTime time = value.ToUniversalTime();
                        WriteAttributeString(attributename, time.Year + "-" + time.Month.ToString("00") + "-" + time.Day.ToString("00") + "T" + time.Hour.ToString("00") + ":" + time.Minute.ToString("00") + ":" + time.Second.ToString("00") + "Z");
                    }
                }
                else
                {
                    // bisher wie immer
                    try
                    {
                        String realFormatString = Noah.models.Constants.NOAH_DATETIME_MASK;
                        String formatedDT = value.ToString(realFormatString);
                        WriteAttributeString(attributename, formatedDT);
                    }
                    catch
                    {
                        // This is the same fallback with milliseconds padded to three digits after
                        // a colon, so 7 ms becomes 007.
                        DateTime time = value.ToUniversalTime();
                        WriteAttributeString(attributename, time.Year + "-" + time.Month.ToString("00") + "-" + time.Day.ToString("00") + "T" + time.Hour.ToString("00") + ":" + time.Minute.ToString("00") + ":" + time.Second.ToString("00") + ":" + time.Millisecond.ToString("000") + "Z");
                    }
                }
            }
            else
                WriteAttributeString(attributename, value.ToString(Noah.models.Constants.NOAH_DATE_MASK));
        }
        internal void WriteAttributeString(string attributename, DateTime value, Boolean AsNoah3)
        {
            // AsNoah3 is passed through but has no effect, because the date-only branch ignores
            // it.
            WriteAttributeString(attributename, value, false, AsNoah3);
        }
        internal void WriteAttributeString(string attributename, Boolean value)
        {
            WriteAttributeString(attributename, value ? Noah.models.Constants.NOAH_BOOLEAN_TRUE_STR : Noah.models.Constants.NOAH_BOOLEAN_FALSE_STR);
        }
        internal void WriteElementString(string elementname, string value)
        {
            // A null value writes no element at all; otherwise the text goes out as a CDATA
            // section, so its markup characters are not escaped.
            if (value != null)
            {
                WriteStartElement(elementname);
                output.WriteCData(value);
                output.WriteEndElement();
            }
        }
        internal void WriteElementString(string elementname, DateTime value, Boolean bIncludeTime)
        {
            // Unlike the attribute overload this has no Noah 3 option, so times always use
            // NOAH_DATETIME_MASK and keep the millisecond fallback.
            if (bIncludeTime)
            {
                try
                {
                    String realFormatString = Noah.models.Constants.NOAH_DATETIME_MASK;
                    String formatedDT = value.ToString(realFormatString);
                    WriteElementString(elementname, formatedDT);
                }
                catch
                {
                    DateTime time = value.ToUniversalTime();
                    WriteElementString(elementname, time.Year + "-" + time.Month.ToString("00") + "-" + time.Day.ToString("00") + "T" + time.Hour.ToString("00") + ":" + time.Minute.ToString("00") + ":" + time.Second.ToString("00") + ":" + time.Millisecond.ToString("000") + "Z");
                }
            }
            else
                WriteElementString(elementname, value.ToString(Noah.models.Constants.NOAH_DATE_MASK));
        }
        internal void WriteElementString(string elementname, DateTime value)
        {
            // Date-only formatting is not wrapped in a try, so a format error reaches the caller.
            WriteElementString(elementname, value, false);
        }

        internal void WriteStartElement(string name)
        {
            output.WriteStartElement(name);
        }
        internal void WriteEndElement()
        {
            output.WriteEndElement();
        }
        internal void WriteStartDocument()
        {
            output.WriteStartDocument();
        }
        internal void WriteEndDocument()
        {
            output.WriteEndDocument();
        }
        /// <summary>
        /// Offset and length select a slice of data, and the XmlWriter checks them against the
        /// array bounds.
        /// </summary>
        internal void WriteBinHex(byte[] data, int offset, int length)
        {
            output.WriteBinHex(data, offset, length);
        }
        internal void WriteBase64(byte[] data, int offset, int length)
        {
            output.WriteBase64(data, offset, length);
        }
        internal void WriteBase64Element(string name, byte[] data)
        {
            WriteStartElement(name);
            // The whole array becomes the element's only content; a null array throws at
            // data.Length after the start tag was already issued.
            WriteBase64(data, 0, data.Length);
            WriteEndElement();
        }
    }
}
