/*
 * Plain data holder linking an action id to an integer reference, mirroring the ActionReference
 * table sketched below; each property just stores and returns its field.
 */
namespace NoahDataObjects
{
    /*CREATE TABLE ActionReference(
        ActionID        INT                ,
        Reference       INT                
    )*/
    public class ActionReference
    {
        int _actionID;
        public int ActionID
        {
            get { return _actionID; }
            set { _actionID = value; }
        }

        int _reference;
        public int Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }
    }
}
