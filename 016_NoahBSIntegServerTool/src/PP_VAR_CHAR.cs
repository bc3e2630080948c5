/*
 * Named integer codes numbered from one in declaration order, with no member written out past the
 * first.
 */
namespace NoahBSIntegServerTool
{
    public enum PP_VAR_CHAR
    {
        /// <summary>
        /// Numbering starts at 1, so default(PP_VAR_CHAR), which is 0, matches no member; each
        /// later member is one more than the one above it.
        /// </summary>
        VAR_COMPANY = 1,
        VAR_NAME,
        VAR_ADDRESS1,
        VAR_ADDRESS2,
        VAR_ADDRESS3,
        VAR_PHONE1,
        VAR_PHONE2,
        VAR_SERIAL_TEXT,
        VAR_EXPIRE_TYPE,
        VAR_UDEF_CHAR_1,
        VAR_UDEF_CHAR_2,
        VAR_UDEF_CHAR_3,
        VAR_UDEF_CHAR_4,
        VAR_UDEF_CHAR_5,
        VAR_UDEF_CHAR_6,
        VAR_UDEF_CHAR_7,
        VAR_UDEF_CHAR_8,
        VAR_UDEF_CHAR_9,
        VAR_UDEF_CHAR_10,
        VAR_EZTRIAL_COMPNO_DRIVE,
        VAR_EZTRIAL_SYSDIR_FILENAME,
        VAR_EZTRIG_COMPNO_DRIVE,
        VAR_EZTRIAL_REG_ALIAS1,
        VAR_EZTRIAL_REG_ALIAS2,
        VAR_EZTRIG_DLG_LABELS,
        VAR_AUTOCL_PROXY_ADDR,
        VAR_AUTOCL_URL_VISIT,
        VAR_AUTOCL_URL_BUYNOW,
        VAR_AUTOCL_URL_UNLOCK,
        VAR_AUTOCL_URL_REGISTER,
        VAR_EZTRIAL_COMPNO_FILE,
        VAR_EZTRIG_COMPNO_FILE,
        /// <summary>
        /// Inserting or moving a member shifts every code below it; counting down gives
        /// VAR_EZTRIAL_COMPNO_FILE 31 and VAR_LICENSEPW 33.
        /// </summary>
        VAR_LICENSEPW
    }
}
