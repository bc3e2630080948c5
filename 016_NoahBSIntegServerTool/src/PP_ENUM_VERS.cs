/*
 * Named integer codes with values set explicitly rather than by position; VAR_USER_DEF_1 and
 * VAR_USER_DEF_3 share the value 10.
 */
namespace NoahBSIntegServerTool
{
    public enum PP_ENUM_VERS
    {
        VAR_PRODUCT = 11,
        VAR_DISTRIBUTOR = 12,
        VAR_USER_DEF_1 = 10,
        VAR_USER_DEF_2 = 9,
        VAR_USER_DEF_3 = 10,
        VAR_USER_DEF_4 = 5
    }
}
