using System.IO;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;


namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Is stored once for all users and PCs. Note that only one ComboboxSelection with same MemberName can exist.
    /// </summary>
    public class PrintConfigurationComboSelection
    {
        /// <summary>
        /// The class summary allows only one entry per MemberName.
        /// </summary>
        public PatientMemberName MemberName;
        public string AlternativeText;

        /// <summary>
        /// Parameterless constructor required for XML deserialization.
        /// </summary>
        public PrintConfigurationComboSelection()
        {
        }

        public PrintConfigurationComboSelection(PatientMemberName memberName, string alternativeText)
        {
            MemberName = memberName;
            AlternativeText = alternativeText;
        }
    }

    /// <summary>
    /// Is stored per database instance.
    /// </summary>
    public class PrintConfigurationGlobal
    {
        public string PatientNameLabel;
        public string PatientNameContent;
        /// <summary>
        /// Each MemberName may appear at most once in this array.
        /// </summary>
        public PrintConfigurationComboSelection[] ComboboxSelection;

        public PrintConfigurationGlobal()
        {
        }

        public PrintConfigurationGlobal(string patientNameLabel, string patientNameContent, PrintConfigurationComboSelection[] comboboxSelection)
        {
            PatientNameLabel = patientNameLabel;
            PatientNameContent = patientNameContent;
            ComboboxSelection = comboboxSelection;
        }
    }

    /// <summary>
    /// Is stored once for all users and PCs.
    /// </summary>
    public class PrintConfigurationComponent
    {
        public string HeadLine1;
        public string HeadLine2;
        /// <summary>
        /// BitmapImage cannot be written by XmlSerializer, so it is skipped and the logo is stored
        /// in UserLogoBA.
        /// </summary>
        [XmlIgnore]
        public BitmapImage UserLogo;
        public byte[] UserLogoBA;

        public PrintConfigurationComponent()
        {
        }

        /// <summary>
        /// The image as PNG bytes, the form the image fields are stored in; null for no image.
        /// </summary>
        internal static byte[] ToByteArray(BitmapSource image)
        {
            if (image == null)
                return null;
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        public PrintConfigurationComponent(string headLine1, string headLine2, BitmapImage userLogo)
        {
            HeadLine1 = headLine1;
            HeadLine2 = headLine2;
            UserLogo = userLogo;
            UserLogoBA = ToByteArray(userLogo);
        }
    }

    /// <summary>
    /// Is stored per user for all PCs, useless to do PC specific.
    /// </summary>
    public class PrintConfigurationUser
    {
        /// <summary>
        /// Skipped by XML serialization; the signature image is persisted through SignatureBA.
        /// </summary>
        [XmlIgnore]
        public BitmapImage Signature;
        public byte[] SignatureBA;

        public PrintConfigurationUser()
        {
        }

        public PrintConfigurationUser(BitmapImage sigature)
        {
            Signature = sigature;
            SignatureBA = PrintConfigurationComponent.ToByteArray(sigature);
        }
    }
}
