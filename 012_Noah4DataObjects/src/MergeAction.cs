/*
 * Plain record linking a merge-duplicate entry to an action, mirroring the MergeAction table
 * sketched below. The action is identified both by its integer id and by its Guid.
 */
using System;


namespace NoahDataObjects
{
    /*    CREATE TABLE MergeAction(
            MergeDuplicateID                INT ,
            ActionID                        INT ,
            ActionGUID                      UNIQUEIDENTIFIER
            )  
      * */
    public class MergeAction
    {
        int _mergeDuplicateID;
        public int MergeDuplicateID
        {
            get { return _mergeDuplicateID; }
            set { _mergeDuplicateID = value; }
        }

        int _actionID;
        public int ActionID
        {
            get { return _actionID; }
            set { _actionID = value; }
        }

        /// <summary>
        /// This Guid is kept alongside ActionID; nothing here checks that the two identify the same
        /// action.
        /// </summary>
        Guid _actionGUID;
        public Guid ActionGUID
        {
            get { return _actionGUID; }
            set { _actionGUID = value; }
        }
    }
}
