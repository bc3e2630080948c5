/*
 * Consecutive codes from 1, so VAR_LAST_TIME is 4, VAR_UDEF_DATE_5 is 9 and 0 names none.
 */
namespace NoahBSIntegServerTool
{
    public enum PP_VAR_DATE
    {
        VAR_EXP_DATE_SOFT = 1,
        VAR_EXP_DATE_HARD,
        VAR_LAST_DATE,
        VAR_LAST_TIME,
        VAR_UDEF_DATE_1,
        VAR_UDEF_DATE_2,
        VAR_UDEF_DATE_3,
        VAR_UDEF_DATE_4,
        VAR_UDEF_DATE_5
    }
}
