/*
 * Consecutive integer codes starting at 1, so 0, the default value for the type, matches no
 * member.
 */
namespace NoahBSIntegServerTool
{
    public enum PP_VAR_NUM
    {
        VAR_SERIAL_NUM = 1,
        VAR_EXP_COUNT,
        VAR_EXP_LIMIT,
        VAR_LAN_COUNT,
        VAR_LAN_LIMIT,
        VAR_INSTALL_COUNT,
        VAR_INSTALL_LIMIT,
        VAR_AUTHORIZED_COMPS,
        VAR_UDEF_NUM_1,
        VAR_UDEF_NUM_2,
        VAR_UDEF_NUM_3,
        VAR_UDEF_NUM_4,
        VAR_UDEF_NUM_5,
        /// <summary>
        /// Counting on from VAR_SERIAL_NUM = 1 gives VAR_LF_CHECKSUM 14 and
        /// VAR_EZTRIAL_SOFT_BINDING 15.
        /// </summary>
        VAR_LF_CHECKSUM,
        VAR_EZTRIAL_SOFT_BINDING,
        VAR_EZTRIAL_HARD_BINDING,
        VAR_EZTRIAL_COMPNO_THRESHOLD,
        VAR_EZTRIAL_CONVERT_COPIES,
        VAR_EZTRIAL_UPDATE_LAST_TIME,
        VAR_EZTRIAL_COMPNO_ALGORITHMS,
        VAR_EZTRIAL_FILE_VERSION,
        VAR_EZTRIG_FLAGS,
        VAR_EZTRIG_COMPNO_ALGORITHMS,
        VAR_EZTRIG_SEED,
        VAR_EZTRIG_REGKEY2SEED,
        VAR_EZTRIAL_DAYS_TO_RUN,
        VAR_EZTRIAL_TIMES_TO_RUN,
        VAR_LICENSEID,
        /// <summary>
        /// This last member is 29, just after VAR_LICENSEID at 28; inserting or reordering members
        /// above changes these numbers.
        /// </summary>
        VAR_CUSTOMERID
    }
}
