/*
 * Plain data holder that pairs an original action id with a modified one, mirroring the
 * ActionArchive table sketched below; it has no logic and no validation.
 */
namespace NoahDataObjects
{
    /*CREATE TABLE ActionArchive(
        OriginalActionId           INT                NULL,
        ModifiedActionId           INT                NULL,
    )*/
    public class ActionArchive
    {
        int _originalActionId;
        public int OriginalActionId
        {
            get { return _originalActionId; }
            set { _originalActionId = value; }
        }

        int _modifiedActionId;
        public int ModifiedActionId
        {
            get { return _modifiedActionId; }
            set { _modifiedActionId = value; }
        }
    }
}
