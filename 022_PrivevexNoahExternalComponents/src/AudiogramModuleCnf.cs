/*
 * Four expand flags for the pure-tone and speech comments and test-data sections, kept in
 * AudiogramCnf's ModuleCnf field.
 */
using System;
using System.Windows;
using System.Xml.Serialization;


namespace Privevex.Noah.ExternalComponents
{      
    [Serializable]
    public class AudiogramModuleCnf
    {
        public bool IsCommentsForPureToneExpanded;
        public bool IsCommentsForSpeechExpanded;
        public bool IsTestDataForPureToneExpanded;
        public bool IsTestDataForSpeechExpanded;
    }   
}
