using System;
using System.Windows;

using System.Xml.Serialization;


namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Contains the configuration that is local to the database.
    /// </summary>
    [Serializable]
    public class PrintCnfComboSelection
    {
        public PatientObjectMemberName MemberName;
        public string AlternativeText;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild this type when
        /// reading.
        /// </summary>
        public PrintCnfComboSelection()
        {
        }

        public PrintCnfComboSelection(PatientObjectMemberName memberName, string alternativeText)
        {
            MemberName = memberName;
            AlternativeText = alternativeText;
        }
    }

    /// <summary>
    /// Contains the configuration that is local for a user in this database.
    /// </summary>
    [Serializable]
    public class AudiogramCnf
    {
        public int Version;
        public int LCID;

        public AudiogramModuleCnf ModuleCnf;
        public AudiogramControlsCnf ControlsCnf;

        public AudiogramCnf()
        {
        }

        /// <summary>
        /// XmlSerializer needs the parameterless constructor above, not this one.
        /// </summary>
        public AudiogramCnf(int lCID, AudiogramModuleCnf AM, AudiogramControlsCnf AC)
        {
            LCID = lCID;
            ModuleCnf = AM;
            ControlsCnf = AC;
        }
    }

    /// <summary>
    /// Contains the configuration that is database specific.
    /// </summary>
    [Serializable]
    public class AudiogramCnfGlobal
    {
        public int Version;
        public int LCID;
        public AudiogramPrintCnf PrintCnf;

        public AudiogramCnfGlobal()
        {
        }

        public AudiogramCnfGlobal(int lCID, AudiogramPrintCnf PC)
        {
            LCID = lCID;
            PrintCnf = PC;
        }
    }

    /// <summary>
    /// Contains the configuration that is user and PC specific..
    /// </summary>
    [Serializable]
    public class AudiogramCnfUserPCSpecific
    {
        /// <summary>
        /// Window placement for one user on one PC.
        /// </summary>
        public int Version;
        public bool IsMaximized;
        /// <summary>
        /// These are the normal-state bounds, which are kept so a maximized window can be restored
        /// to its earlier size.
        /// </summary>
        public Rect RestoreBounds;
    }
}
