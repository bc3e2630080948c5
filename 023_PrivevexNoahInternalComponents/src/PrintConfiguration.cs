using System;
using System.Linq;
using System.Windows.Media.Imaging;
using US = Privevex.Noah.ExternalComponents.Languages.Unicode.Strings;

namespace Privevex.Noah.InternalComponents
{
    /// <summary>
    /// The nine printed patient fields: which member each shows and the label printed before it.
    /// </summary>
    public class PrintConfigurationFields
    {
        public PatientMemberName DisplayMemberName1 = PatientMemberName.Selection;
        public PatientMemberName DisplayMemberName2 = PatientMemberName.Selection;
        public PatientMemberName DisplayMemberName3 = PatientMemberName.Selection;
        public PatientMemberName DisplayMemberName4 = PatientMemberName.Selection;
        public PatientMemberName DisplayMemberName5 = PatientMemberName.Selection;
        public PatientMemberName DisplayMemberName6 = PatientMemberName.Selection;
        public PatientMemberName DisplayMemberName7 = PatientMemberName.Selection;
        public PatientMemberName DisplayMemberName8 = PatientMemberName.Selection;
        public PatientMemberName DisplayMemberName9 = PatientMemberName.Selection;

        public string DisplayString1 = string.Empty;
        public string DisplayString2 = string.Empty;
        public string DisplayString3 = string.Empty;
        public string DisplayString4 = string.Empty;
        public string DisplayString5 = string.Empty;
        public string DisplayString6 = string.Empty;
        public string DisplayString7 = string.Empty;
        public string DisplayString8 = string.Empty;
        public string DisplayString9 = string.Empty;
    }

    /// <summary>
    /// The print configuration of a component: headlines, logo, the patient name lines and the
    /// nine patient fields.
    /// </summary>
    public class PrintConfiguration
    {
        /// <summary>
        /// The member names, in PatientMemberName order (a position is the member's value).
        /// </summary>
        public static readonly string[] PossiblePatientNames = Enumerable.Range(0, (int)PatientMemberName.Selection + 1).Select(i => ((PatientMemberName)i).ToString()).ToArray();

        /// <summary>
        /// The text ids of the members in US.UNICODE_MAP, in the same order.
        /// </summary>
        public static readonly string[] PossiblePatientUnicodeTexts = PossiblePatientNames.Select(name => "PatientMember" + name).ToArray();

        protected PrintConfigurationFields _Field1 = new PrintConfigurationFields();
        protected string _HeadLine1 = string.Empty;
        protected string _HeadLine2 = string.Empty;
        protected BitmapImage _UserLogo;
        protected string _PatientNameLabel = string.Empty;
        protected string _PatientNameLabel2 = string.Empty;
        protected PatientNameFormat _PatientNameFormat;
        protected PatientNameFormat _PatientNameFormat2;
        protected bool _IncludeFooterOnAdditionalPages;

        /// <summary>
        /// The texts of the PatientNameFormat values, in their order, made of the members' texts.
        /// </summary>
        protected readonly string[] _PossiblePatientNameFormatStrings =
        {
            Text(PatientMemberName.FirstName) + " " + Text(PatientMemberName.LastName),
            Text(PatientMemberName.LastName) + " " + Text(PatientMemberName.FirstName),
            Text(PatientMemberName.LastName) + ", " + Text(PatientMemberName.FirstName),
            Text(PatientMemberName.FirstName) + " " + Text(PatientMemberName.MiddleName) + " " + Text(PatientMemberName.LastName)
        };

        private static string Text(PatientMemberName member)
        {
            return US.UNICODE_MAP[PossiblePatientUnicodeTexts[(int)member]];
        }

        protected void UpdatePatientNameFormat(PatientNameFormat patientNameFormat)
        {
            _PatientNameFormat = patientNameFormat;
        }

        protected void UpdatePatientNameFormat2(PatientNameFormat patientNameFormat)
        {
            _PatientNameFormat2 = patientNameFormat;
        }
    }
}
