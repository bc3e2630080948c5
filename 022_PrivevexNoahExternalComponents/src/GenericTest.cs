/*
 * Enums naming test results and the kinds of test data rows. TestTypeText combines a measurement
 * kind (AC, BC, UCL, MCL, IP or a speech measure) with masked or unmasked and with response, no
 * response or unmeasurable. Both enums use implicit values counted from 0, so inserting a member
 * shifts every value after it.
 */
using System.Xml.Serialization;

namespace Privevex.Noah.ExternalComponents
{
    public enum TestTypeText {
        None,
        AC_Noresponse,
        AC_Response,
        AC_Masked_Noresponse,
        AC_Unmasked_Noresponse,
        AC_Masked_Response,
        AC_Unmasked_Response,
        AC_Unmeasureable,
        AC_Masked_Unmeasureable,
        BC_Noresponse,
        BC_Response,
        BC_Masked_Noresponse,
        BC_Unmasked_Noresponse,
        BC_Masked_Response,
        BC_Unmasked_Response,
        BC_Unmeasureable,
        BC_Masked_Unmeasureable,
        UCL_Response,
        UCL_Masked_Response,
        UCL_Noresponse,
        UCL_Masked_Noresponse,
        UCL_Unmeasureable,
        UCL_Masked_Unmeasureable,
        MCL_Response,
        MCL_Masked_Response,
        MCL_Noresponse,
        MCL_Masked_Noresponse,
        MCL_Unmeasureable,
        MCL_Masked_Unmeasureable,
        IP_Noresponse,
        IP_Response,
        IP_Masked_Noresponse,
        IP_Unmasked_Noresponse,
        IP_Masked_Response,
        IP_Unmasked_Response,
        IP_Unmeasureable,
        IP_Masked_Unmeasureable,
        Speech_SDu_Response,
        Speech_SDu_Masked_Response,
        Speech_SDa_Response,
        Speech_SDa_Masked_Response,
        Speech_SRT_Response,
        Speech_SRT_Masked_Response,
        Speech_SRTa_Response,
        Speech_SRTa_Masked_Response,
        Speech_DL_DV_Response,
        Speech_DL_DV_Masked_Response,
        Speech_UCL_Response,
        Speech_MCL_Response,
    }

    /// <summary>
    /// None sits at 5, not 0, so the default value of this enum is StimulusRight. Most entries come
    /// in right/left pairs, with Header and None between them.
    /// </summary>
    public enum TestDataTypeEnum {
        StimulusRight,
        StimulusLeft,
        MaskingRight,
        MaskingLeft,
        Header,
        None,
        dBLevelRight,
        dBLevelLeft,
        ProcentageRight,
        ProcentageLeft,
        SpeechMaskingRight,
        SpeechMaskingLeft,
    }
}
