/*
 * Holds tone and speech evaluation dates and free-text notes as one record that XmlSerializer
 * writes and reads under a "PrivateData" root element, each public property becoming a child
 * element.
 */
using System;
using System.Xml.Serialization;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// IsNullable lets a null instance serialize as an element marked xsi:nil="true".
    /// </summary>
    [XmlRootAttribute(ElementName = "PrivateData", IsNullable = true)]
    public class NoahActionPrivateDataModel : ViewModelBase
    {
        private DateTime _toneEvaluationDate;
        private DateTime _speechEvaluationDate;
        private string _toneNotes;
        private string _speechNotes;

        /// <summary>
        /// A date never set stays DateTime.MinValue and is written out as that value.
        /// </summary>
        public DateTime ToneEvaluationDate
        {
            get { return _toneEvaluationDate; }
            set
            {

                _toneEvaluationDate = value;
            }
        }
        public DateTime SpeechEvaluationDate
        {
            get { return _speechEvaluationDate; }
            set
            {
                _speechEvaluationDate = value;
            }
        }
        /// <summary>
        /// A null note is left out of the XML output.
        /// </summary>
        public string ToneNotes
        {
            get { return _toneNotes; }
            set
            {
                _toneNotes = value;
            }
        }
        public string SpeechNotes
        {
            get { return _speechNotes; }
            set
            {
                _speechNotes = value;
            }
        }
    }
}
