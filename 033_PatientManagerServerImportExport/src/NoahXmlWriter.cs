/*
 * Wraps an XmlWriter over a stream the caller owns. Null strings are skipped, dates and booleans
 * become fixed invariant-culture text, and byte arrays become base64 content. Callers build the
 * element structure through the start/end pass-throughs and must pair those calls themselves.
 * Close or Dispose closes the XmlWriter, which flushes it, but leaves the stream open.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// Writes the XML documents of an archive (patient records, users, patient directory) in the
    /// forms Nhax_Import reads back: dates as yyyy-MM-dd or yyyy-MM-ddTHH:mm:ss[:fff], action
    /// groups in round-trip form, blobs as base64.
    /// </summary>
    internal class NoahXmlWriter : IDisposable
    {
        private const string NOAH_DATE_MASK = "yyyy-MM-dd";
        /// <summary>
        /// The milliseconds are joined with a colon rather than a dot, so a time of 09:05:07.25 is
        /// written as T09:05:07:250.
        /// </summary>
        private const string NOAH_DATETIME_MASK = "yyyy-MM-ddTHH:mm:ss:fff";
        private const string NOAH_DATETIME_MASK3 = "yyyy-MM-ddTHH:mm:ss";

        private XmlWriter output;

        internal NoahXmlWriter(Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // UTF-8 without a byte order mark, so the output begins directly with the XML text.
            settings.Encoding = new UTF8Encoding(false);
            settings.CheckCharacters = true;
            settings.CloseOutput = false;
            settings.Indent = false;

            output = XmlWriter.Create(stream, settings);
        }

        internal void Close()
        {
            if (output != null)
            {
                output.Close();
            }
        }

        public void Dispose()
        {
            Close();
            output = null;
        }

        internal void WriteAttributeString(string attributename, string value)
        {
            // A null value writes no attribute at all, so absent data is left out rather than
            // written as an empty string.
            if (value != null)
            {
                output.WriteAttributeString(attributename, value);
            }
        }

        internal void WriteAttributeString(string attributename, DateTime value, bool bIncludeTime, bool AsNoah3)
        {
            if (bIncludeTime)
            {
                // Noah 3 dates have no milliseconds
                WriteAttributeString(attributename, value.ToString(AsNoah3 ? NOAH_DATETIME_MASK3 : NOAH_DATETIME_MASK, CultureInfo.InvariantCulture));
            }
            else
            {
                // Without time only the day is kept; the hours and the AsNoah3 choice have no
                // effect here.
                WriteAttributeString(attributename, value.ToString(NOAH_DATE_MASK, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Date and time.
        /// </summary>
        internal void WriteAttributeString(string attributename, DateTime value, bool AsNoah3)
        {
            WriteAttributeString(attributename, value, true, AsNoah3);
        }

        internal void WriteAttributeString(string attributename, bool value)
        {
            // Lower-case literals, as XML booleans expect, instead of the True/False that
            // bool.ToString gives.
            WriteAttributeString(attributename, value ? "true" : "false");
        }

        /// <summary>
        /// The action group is a key shared by the actions of one group, so it keeps every tick
        /// and its kind.
        /// </summary>
        internal void WriteActionGroupAttributeString(string attributename, DateTime value)
        {
            // A UTC value ends in seven fractional digits and Z, a local one ends in its offset,
            // and an unspecified one ends in neither.
            WriteAttributeString(attributename, value.ToString("o", CultureInfo.InvariantCulture));
        }

        internal void WriteElementString(string elementname, string value)
        {
            if (value != null)
            {
                output.WriteElementString(elementname, value);
            }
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

        internal void WriteBase64(byte[] data, int offset, int length)
        {
            output.WriteBase64(data, offset, length);
        }

        internal void WriteBase64Element(string name, byte[] data)
        {
            WriteStartElement(name);
            // Throws on a null array because data.Length is read; an empty array gives an empty
            // element.
            WriteBase64(data, 0, data.Length);
            WriteEndElement();
        }
    }
}
